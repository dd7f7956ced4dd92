/// <summary>
/// Runs work once per two seconds and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerTwoSeconds : ILoadBalancer
{
	void UpdateTickOncePerTwoSeconds();
	void RemoveLoadBalancerTickOncePerTwoSeconds();
	void AddLoadBalancerTickOncePerTwoSeconds();
}
