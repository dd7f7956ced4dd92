/// <summary>
/// Runs work once per thirty seconds and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerThirtySeconds : ILoadBalancer
{
	void UpdateTickOncePerThirtySeconds();
	void RemoveLoadBalancerTickOncePerThirtySeconds();
	void AddLoadBalancerTickOncePerThirtySeconds();
}
