/// <summary>
/// Behaviour with an init step and fight, run-away and passive modes, each returning bool.
/// </summary>
public interface IBehaviour
{
	bool Init();
    bool Fight();
    bool RunAway();
    bool Passive();
}
