// The scene SiegeMainScene: the canvas tagged MainCanvas with the HUD, the windows and the UI managers.
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        static T Panel<T>(Transform parent) where T : Component
        {
            return Place(Make.Child<T>(parent, typeof(T).Name));
        }

        static void Ui()
        {
            Canvas canvas = Make.Canvas("MainCanvas", "MainCanvas");
            Transform root = canvas.transform;
            UiManager ui = Place(canvas.gameObject.AddComponent<UiManager>());
            ui.Canvas = canvas;
            Make.EventSystem();
            Panel<_UiWindowsManager>(root);
            Panel<UiWeather>(root);
            Panel<UiBastionBattle>(root);
            Panel<UiWindowBastion>(root);
            Panel<UiNotificationsManager>(root).NotificationsDB = Resources.Load<NotificationsDatabase>("NotificationsDatabase");
            Panel<UiSpeechBubbleManager>(root);
            Panel<UiTextEventsManager>(root);
            Panel<UiSaveGameMarker>(root);
            Panel<TooltipManager>(root);
            Panel<FadeController>(root);
            Panel<UiOptions>(root);
            Panel<UiLoadGameWindow>(root);
        }
    }
}
