// The scene SiegeMainScene: the developer console (UiConsole) on the MainCanvas and the debug tools its commands use.
// The console's panel starts closed; with the -debugConsole launch argument the back-quote key opens it, a command is
// typed into UiConsole/Panel/InputField and Return runs it; the answers gather in UiConsole/Panel/OldMessages.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// The console: UiConsole on an object that stays active (it reads the keys), its UiConsolePanel on the panel
        /// object itself (the panel's enable and disable focus and empty the input field), the input field and the text
        /// that the console writes its answers to. Beside it the debug tools: the enemy overlay that "debugai" (F)
        /// switches on, the navmesh view on the camera that "shownavmesh" shows with its material, the frame counter
        /// that torches ask for the performance level, and the frame-rate overlay's field for the frame cap.
        /// </summary>
        static void DeveloperConsole()
        {
            GameObject holder = Make.Child(UiManager.Instance.transform, "UiConsole");
            GameObject panelObject = Make.Child(holder.transform, "Panel", typeof(Image));
            UiConsolePanel panel = panelObject.AddComponent<UiConsolePanel>();
            panel.Panel = panelObject;
            UiConsole console = holder.AddComponent<UiConsole>();
            console.Panel = panel;
            console.InputField = TextField(panelObject.transform, "InputField");
            console.OldMessageRef = Make.Label(panelObject.transform, "OldMessages", "");
            panelObject.SetActive(false);

            DebugEnemy enemies = Make.Root<DebugEnemy>("DebugEnemy");
            enemies.TrueSight = Color.red;
            enemies.MaxRange = Color.white;
            enemies.FarNight = Color.blue;
            enemies.CloseNight = new Color(0f, 1f, 1f);
            enemies.FarSide = Color.yellow;
            enemies.CloseSide = new Color(1f, 0.5f, 0f);
            enemies.FarBack = new Color(1f, 0f, 1f);
            enemies.CloseBack = Color.green;
            NavmeshVisualisation navmesh = GameObject.FindWithTag("MainCamera").AddComponent<NavmeshVisualisation>();
            navmesh.Material = new Material(Shader.Find("Unlit/Color")) { name = "NavmeshMaterial" };
            navmesh.YOffset = 1;
            Make.Root<FPSCounter>("FPSCounter");
            UiDebug fps = UiManager.Instance.UiDebug;
            TextField(fps.transform, "FrameCap").onEndEdit.AddListener(fps.ChangeFps);
        }

        /// <summary>A one-line input field with the text that shows what is typed.</summary>
        static InputField TextField(Transform parent, string name)
        {
            GameObject field = Make.Child(parent, name, typeof(Image));
            InputField input = field.AddComponent<InputField>();
            input.targetGraphic = field.GetComponent<Image>();
            input.textComponent = Make.Label(field.transform, "Text", "");
            return input;
        }
    }
}
