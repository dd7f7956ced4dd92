// The scene SiegeMainScene, the gameplay: its root objects, from the game's own classes. Areas:
// MainScene.World.cs (the ground, the castle's extent and districts, the camera rig), MainScene.Managers.cs
// (the game systems), MainScene.Ui.cs (the canvas, HUD and windows),
// MainScene.SceneData.cs and MainScene.Wiring.cs (what the engine's editor saves with a scene).
using System.Linq;
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        public static void Build()
        {
            AsSaved(BuildObjects);
        }

        static void BuildObjects()
        {
            s_Placed.Clear();
            Place(Make.Root<LoadBalancer>("LoadBalancer")).gameObject.tag = "LoadBalancer";
            Terrain();
            Camera();
            Managers();
            Castle();
            Ui();
            foreach (Component c in s_Placed.Values.ToArray()) Wire(c);
            WindowContents();
            DeveloperConsole();
            BuildingContent();
            StoryContents();
            GameMenu();
            DayCycle();
            Night();
            HideWindows();
            Inventories();
            Bastion();
            Production();
            UiCharacterPanel portraits = Object.FindObjectOfType<UiCharacterPanel>();
            portraits.LeftCardsHolder.gameObject.AddComponent<NamedAfterCharacter>();
            portraits.RightCardsHolder.gameObject.AddComponent<NamedAfterCharacter>();
            UiManager.Instance.CharacterMiniaturesHolder.gameObject.AddComponent<NamedAfterCharacter>();
            Place(Make.Root<LoadingManager>("LoadingManager"));
        }

    }
}
