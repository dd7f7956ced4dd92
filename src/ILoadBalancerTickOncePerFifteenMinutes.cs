/// <summary>
/// Runs work once per fifteen minutes and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickOncePerFifteenMinutes : ILoadBalancer
{
    void UpdateTickOncePerFifteenMinutes();
	void RemoveLoadBalancerTickOncePerFifteenMinutes();
	void AddLoadBalancerTickOncePerFifteenMinutes();
}
