using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The scenario editor (jobs J34-J43): its scene is opened as the new-scenario window opens it, then clicked as a player does.</summary>
public class EditorTests
{
    /// <summary>One data folder for these tests: the mod saver keeps the path of its Mods folder once read.</summary>
    static readonly string s_DataDir = Path.Combine(Path.GetTempPath(), "game-editor-test-" + Guid.NewGuid().ToString("N"));

    static string ModsDir { get { return Path.Combine(s_DataDir, "Mods"); } }

    /// <summary>Opens the editor on <paramref name="creation"/>, as UiEditorNewScenarioWindow and UiModButton do.</summary>
    static void OpenEditor(ScenarioCreationData creation)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", s_DataDir);
        EngineHost.Reset();
        if (Directory.Exists(ModsDir)) Directory.Delete(ModsDir, true);
        Start.Scenes.Register();
        SiegeEditorMainController.ScenarioCreationData = creation;
        SceneManager.LoadScene("SiegeEditor");
        EngineHost.RunFrames(3);
    }

    static void Do(string line) { Start.Program.Execute(line); }

    [Fact]
    public void CopyOfModDataSharesNothingWithTheOriginal()
    {
        ModData original = SiegeModSaver.LoadBaseGameData(true);
        ModData copy = SiegeModSaver.GetCopyOfModData(original);

        copy.ItemPropertiesData[0].Id += 1000;
        copy.CharactersData.Clear();
        copy.InteractivesModule.PlacedSmallInteractivesData[0].Position.x += 5f;

        Assert.NotEqual(copy.ItemPropertiesData[0].Id, original.ItemPropertiesData[0].Id);
        Assert.NotEmpty(original.CharactersData);
        Assert.NotEqual(copy.InteractivesModule.PlacedSmallInteractivesData[0].Position.x, original.InteractivesModule.PlacedSmallInteractivesData[0].Position.x);
        Assert.Equal(original.InteractivesModule.PlacedSmallInteractivesData.Select(x => x.GetType()), copy.InteractivesModule.PlacedSmallInteractivesData.Select(x => x.GetType()));
    }
}
