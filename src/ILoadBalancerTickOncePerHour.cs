/// <summary>
/// Runs work once per hour and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerHour : ILoadBalancer
{
    void UpdateTickOncePerHour();
	void RemoveLoadBalancerTickOncePerHour();
	void AddLoadBalancerTickOncePerHour();
}
