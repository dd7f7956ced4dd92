/// <summary>
/// Runs work on each regular update tick and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTick : ILoadBalancer
{
	void UpdateTick();
	void RemoveLoadBalancerTick();
	void AddLoadBalancerTick();
}
