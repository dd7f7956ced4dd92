/// <summary>
/// Starts waits by id for a given tick count, removes them, and is told when a wait ends.
/// </summary>
public interface ILoadBalancerCustomWait : ILoadBalancer
{
	void EndOfWaiting(int waitId);
	void RemoveLoadBalancerCustomWait(int waitId);
    void AddLoadBalancerCustomWait(long ticksToWait, int waitId);
}
