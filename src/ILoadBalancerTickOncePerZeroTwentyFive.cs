/// <summary>
/// Runs work on the zero-twenty-five interval and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerZeroTwentyFive : ILoadBalancer
{
    void UpdateTickOncePerZeroTwentyFive();
	void RemoveLoadBalancerTickOncePerZeroTwentyFive();
	void AddLoadBalancerTickOncePerZeroTwentyFive();
}
