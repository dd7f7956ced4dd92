/// <summary>
/// Runs work once per ten seconds and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerTenSeconds : ILoadBalancer
{
	void UpdateTickOncePerTenSeconds();
	void RemoveLoadBalancerTickOncePerTenSeconds();
	void AddLoadBalancerTickOncePerTenSeconds();
}
