/// <summary>
/// Runs work every fourth frame and can join or leave that schedule.
/// </summary>
public interface ILoadBalancerTickEveryFourthFrame : ILoadBalancer
{
	void UpdateEveryFourthFrameTick();
	void RemoveLoadBalancerTickEveryFourthFrame();
	void AddLoadBalancerTickEveryFourthFrame();
}
