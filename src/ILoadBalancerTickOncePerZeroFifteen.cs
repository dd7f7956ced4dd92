/// <summary>
/// Runs work on the zero-fifteen interval and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerZeroFifteen : ILoadBalancer
{
    void UpdateTickOncePerZeroFifteen();
	void RemoveLoadBalancerTickOncePerZeroFifteen();
	void AddLoadBalancerTickOncePerZeroFifteen();
}
