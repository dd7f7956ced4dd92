/// <summary>
/// Runs work on a random tick and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickRandom : ILoadBalancer
{
	void UpdateTickRandom();
	void RemoveLoadBalancerTickRandom();
	void AddLoadBalancerTickRandom();
}
