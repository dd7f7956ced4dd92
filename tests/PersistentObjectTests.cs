/*
 * Checks two game behaviours in a simulated engine: that the first holder object survives a scene
 * change while a later copy removes itself, and that a registered mouse action fires once per
 * click even when the button's state is queried afterwards. Each test starts from
 * `EngineHost.Reset`, then builds objects and advances frames by hand.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PersistentObjectTests
{
    [Fact]
    public void SharedHolderOutlivesSceneLoadsAndLaterCopiesDestroyThemselves()
    {
        EngineHost.Reset();
        LongLivingObjectsHolder first = null;
        EngineHost.RegisterScene("MenuStart", () => { first = new GameObject("Holder").AddComponent<LongLivingObjectsHolder>(); });
        EngineHost.RegisterScene("SiegeMainScene", () => new GameObject("Holder").AddComponent<LongLivingObjectsHolder>());

        SceneManager.LoadScene("MenuStart");
        EngineHost.Step();
        SceneManager.LoadScene("SiegeMainScene");
        EngineHost.RunFrames(2);

        // Unity's overloaded inequality treats a destroyed object as null, so this catches the
        // first holder having been destroyed.
        Assert.True(first != null);
        LongLivingObjectsHolder[] all = Object.FindObjectsOfType<LongLivingObjectsHolder>();
        Assert.Single(all);
        Assert.Same(first, all[0]);
        Assert.Equal("SiegeMainScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AMouseActionRunsOnceForAClickHoweverOftenTheButtonIsAskedAbout()
    {
        EngineHost.Reset();
        StaticTagFinder.NullAllReferences();
        try
        {
            ControlsManager controls = null;
            EngineHost.Build(() => controls = new GameObject("ControlsManager").AddComponent<ControlsManager>());
            EngineHost.Step();
            int calls = 0;
            controls.RegisterMouseAction(SiegeMouse.LeftMouseDown, () => calls++);
            EngineHost.PressKey(KeyCode.Mouse0);
            EngineHost.Step();
            // Querying the state here must not run the action a second time.
            Assert.True(controls.GetMouseState(SiegeMouse.LeftMouseDown));
            Assert.Equal(1, calls);
        }
        finally
        {
            // Runs even when an assertion fails, so later tests do not inherit these objects or
            // cached references.
            EngineHost.Reset();
            StaticTagFinder.NullAllReferences();
            GameData.ForgetPersistentObjects();
        }
    }
}
