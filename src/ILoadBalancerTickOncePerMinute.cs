/// <summary>
/// Runs work once per minute and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerMinute : ILoadBalancer
{
	void UpdateTickOncePerMinute();
	void RemoveLoadBalancerTickOncePerMinute();
	void AddLoadBalancerTickOncePerMinute();
}
