/// <summary>
/// Common base of the ILoadBalancer*Tick interfaces. LoadBalancer registers any object through
/// this type and casts it to the interface of the tick type it is registered for.
/// </summary>
public interface ILoadBalancer
{
}
