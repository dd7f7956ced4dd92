/// <summary>
/// Runs work once per second and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerSecond : ILoadBalancer
{
    void UpdateOneSecondTick();
    void RemoveLoadBalancerTickOncePerSecond();
    void AddLoadBalancerTickOncePerSecond();
}
