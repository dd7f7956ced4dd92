/// <summary>
/// Runs work on each late-update tick and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerLateTick : ILoadBalancer
{
	void UpdateLateTick();
	void RemoveLoadBalancerLateTick();
	void AddLoadBalancerLateTick();
}
