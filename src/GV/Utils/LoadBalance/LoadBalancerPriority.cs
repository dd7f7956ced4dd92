namespace GV.Utils.LoadBalance
{
    /// <summary>
    /// Priority of work handed to the load balancer. The code only names the type (through an
    /// alias), so it declares no values.
    /// </summary>
    public enum LoadBalancerPriority
    {
    }
}
