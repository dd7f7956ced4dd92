/// <summary>
/// System to control health of AI
/// </summary>
public class AiHealthSystem : AiSystemBase
{
    private bool _isAlive = true;
    /// <summary>
    /// If false - ai will be switched off
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is alive; otherwise, <c>false</c>.
    /// </value>
    public bool IsAlive
    {
        get => _isAlive;
        private set => _isAlive = value;
    }

    public void Kill()
    {
        // The flag is cleared before the dead handlers run, so handlers and later
        // AddOrInvokeDeadAction calls see the ai as dead.
        IsAlive = false;
        _manager.Kill();
    }
}
