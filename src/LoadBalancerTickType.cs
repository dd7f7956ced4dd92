/// <summary>
/// Tick schedules a load balancer can run, from per-frame phases to hourly intervals. The random
/// tick has three slots, numbered zero to two.
/// </summary>
public enum LoadBalancerTickType
{
	UpdateTick,
	FixedUpdateTick,
	LateUpdateTick,
	TickEveryFourthFrame,
	TickOncePerSecond,
	TickOncePerTwoSeconds,
	TickOncePerTenSeconds,
	TickOncePerThirtySeconds,
	TickOncePerZeroFifteen,
	TickOncePerZeroTwentyFive,
	TickOncePerMinute,
	TickOncePerFifteenMinutes,
	TickOncePerHour,
	UpdateTickRandomZero,
	UpdateTickRandomOne,
	UpdateTickRandomTwo,
}
