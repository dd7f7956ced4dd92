/// <summary>
/// Runs work on a load tick and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerLoadTick : ILoadBalancer
{
    void UpdateLoadTick();
	void RemoveLoadBalancerLoadTick();
	void AddLoadBalancerLoadTick();
}
