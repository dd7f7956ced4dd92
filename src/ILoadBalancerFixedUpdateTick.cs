/// <summary>
/// Runs work on each fixed-update tick and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerFixedUpdateTick : ILoadBalancer
{
    void UpdateFixedTick();
	void RemoveLoadBalancerFixedTick();
	void AddLoadBalancerFixedTick();
}
