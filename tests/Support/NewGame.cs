using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A new game as a player starts it, up to the castle and its first save: the start's own commands pick the story on
/// the main menu, the intro's story begins after the trailer and ends at its first narration as
/// IntroController.FinishIntro ends it (without an IntroController the main scene starts as FinishIntro starts it), and SiegeMainScene builds the session and writes Saves/Game1/1.siege; the player then pages through the start tutorials. It runs in an assembly context of
/// its own, so the game's statics stay apart from the other tests; it returns what the game logged and what the listed
/// objects show.
/// </summary>
public static class NewGame
{
    public static string Start(string dataDir, params string[] show)
    {
        return (string)FreshCopies.Run(dataDir, typeof(NewGame), nameof(RunHere), (object)show);
    }

    static string RunHere(string[] show)
    {
        var log = new StringBuilder();
        EngineHost.SetLogSink((type, text) => log.Append('[').Append(type).Append("] ").AppendLine(text));
        global::Start.Scenes.Register();
        SceneManager.LoadScene(global::Start.Scenes.First);
        EngineHost.RunFrames(3);
        global::Start.Program.Execute("click MainMenu/Buttons/NewGame");
        global::Start.Program.Execute("click Scenarios/Basic/Story");
        EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "IntroScene" && (IntroController.IsIntro || UnityEngine.Object.FindObjectOfType<IntroController>() == null), 600);
        EngineHost.RunFrames(3);
        IntroController intro = UnityEngine.Object.FindObjectOfType<IntroController>();
        if (intro != null)
        {
            // The intro's story begins after the trailer; its first narration is what the new game's castle learns of it.
            EngineHost.RunUntil(() => intro.GetAllActivatedNodes().Count > 0, 1500);
            intro.FinishIntro();
        }
        else StaticTagFinder.SceneLoader.StartScene("SiegeMainScene");
        EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<LoadingManager>() != null && !StaticTagFinder.LoadingScreen.IsOnScreen, 600);
        EngineHost.RunFrames(30);
        // The start tutorials (GameStart, then SecondCharacter) pause the game until the player pages through them.
        for (int i = 0; i < 8 && StaticTagFinder.WindowsManager.UiTutorial.IsTutorialActive(); i++)
            global::Start.Program.Execute("click UiTutorial/Panel/ContinueButton");
        foreach (string path in show)
            log.Append("> show ").AppendLine(path).Append(global::Start.Device.Describe(global::Start.Device.FindObject(path)));
        EngineHost.Quit();
        return log.ToString();
    }
}
