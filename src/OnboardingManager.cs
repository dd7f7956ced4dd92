/// <summary>
/// Marks onboarding as finished in global save data once the castle day reaches 6. Each main scene
/// load registers a very-low-priority new-day action. That action checks the day, writes the key
/// and then unregisters itself. EverFinishedOnboarding only tests whether the key exists, so the
/// stored value itself is never read.
/// </summary>
public class OnboardingManager : DontDestroyOnLoadStaticTagFinderObject
{
    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType { get { return DontDestroyOnLoadStaticTagFinderObjectType.OnboardingManager; } }
    private const string EverFinishedOnboardingPlayerPrefsKey = "EverFinishedOnboarding";

    public bool EverFinishedOnboarding
    {
        get { return GlobalDataSave.HasKey(EverFinishedOnboardingPlayerPrefsKey); }
    }

    protected override void Awake()
    {
        base.Awake();
        StaticTagFinder.SceneLoader.OnMainSceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded()
    {
        CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.VeryLow, TryFinishOnboarding);
    }

    public void TryFinishOnboarding()
    {
        if (Castle.Day >= 6)
        {
            FinishOnboarding();
            CoreLoop.Instance.UnregisterNewDayAction(TryFinishOnboarding);
        }
    }

    public void FinishOnboarding()
    {
        GlobalDataSave.SetInt(EverFinishedOnboardingPlayerPrefsKey, 1);
    }
}
