/*
 * A scene holding a LoadBalancer and an FPSCounter is registered, loaded and run for 2.1 seconds.
 * The test checks the counter's average, that it has no performance override, and that it sits in
 * the balancer's first tick slot.
 */
using UnityEngine;
using Xunit;

public class LoadBalancerTests
{
    [Fact]
    public void RegisteredObjectIsTickedEachFrameUntilItIsDestroyed()
    {
        EngineHost.Reset();
        StaticTagFinder.NullAllReferences();
        EngineHost.RegisterScene("SiegeMainScene", () =>
        {
            new GameObject("LoadBalancer") { tag = "LoadBalancer" }.AddComponent<LoadBalancer>();
            new GameObject("FPSCounter").AddComponent<FPSCounter>();
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("SiegeMainScene");
        EngineHost.RunFor(2.1f);

        FPSCounter counter = Object.FindObjectOfType<FPSCounter>();
        LoadBalancer balancer = Object.FindObjectOfType<LoadBalancer>();
        Assert.InRange(counter.AverageFrames, 29, 30);
        Assert.Equal(PerformanceSpecialSettingsLevel.None, counter.DeepnesOfPerformanceSettingsOverride);
        Assert.Same(counter, balancer.UpdateTick[0]);

        Object.Destroy(counter.gameObject);
        // One step lets the destroy take effect before the slot is checked.
        EngineHost.Step();
        Assert.Null(balancer.UpdateTick[0]);
    }
}
