// The scene SiegeMainScene: the canvas tagged MainCanvas with the HUD, the windows and the UI managers.
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// Names the button panels that the game puts over the world's objects after the object each one follows
        /// ("BuildingWell", "Pile9", "BastionBox", a text event's "TextEvent2001"), so that a typed line can point at one; the game never reads these names.
        /// </summary>
        public sealed class NamedAfterFollowed : MonoBehaviour
        {
            void LateUpdate()
            {
                foreach (Transform child in transform)
                {
                    UiStickToObject stick = child.GetComponent<UiStickToObject>() ?? child.GetComponentInChildren<UiStickToObject>();
                    if (stick == null || stick.ObjectToFollow == null) continue;
                    // A damaged building without a damaged model is hidden, its repair panel still follows it.
                    Building building = System.Linq.Enumerable.FirstOrDefault(stick.ObjectToFollow.GetComponentsInParent<Building>(true));
                    InteractiveObjectBase target = stick.ObjectToFollow.GetComponentInParent<InteractiveObjectBase>();
                    string name = building != null ? building.BuildingBaseData?.Name ?? building.name
                        : (target != null ? target.name : stick.ObjectToFollow.name).Replace("(Clone)", "");
                    ExpeditionTrigger textEvent = target as ExpeditionTrigger;
                    if (textEvent != null && textEvent.Data != null) name = "TextEvent" + textEvent.Data.Id;
                    if (child.name != name) child.name = name;
                }
            }
        }

        static T Panel<T>(Transform parent) where T : Component
        {
            return Place(Make.Child<T>(parent, typeof(T).Name));
        }

        static TooltipDictionary Tooltip<T>(TooltipModel model) where T : TooltipBehaviourBase
        {
            return new TooltipDictionary { TooltipModel = model, TooltipPrefab = UiPrefab<T>(model + "Tooltip") };
        }

        /// <summary>
        /// Names the character cards (portraits) and the miniatures of the characters off the screen after their
        /// character's name as the player reads it ("Mira"), so that a typed line can point at one; the game never reads
        /// these names.
        /// </summary>
        public sealed class NamedAfterCharacter : MonoBehaviour
        {
            void LateUpdate()
            {
                foreach (Transform child in transform)
                {
                    UiCharacterCard card = child.GetComponent<UiCharacterCard>();
                    UiOffscreenCharacterMiniuature miniature = child.GetComponent<UiOffscreenCharacterMiniuature>();
                    Character character = card != null ? card.Character : miniature != null ? miniature.Character : null;
                    if (character == null) continue;
                    string name = LanguageManager.Translate(character.NameTag);
                    if (child.name != name) child.name = name;
                }
            }
        }

        /// <summary>A fade to black and back, with the time to wait in black.</summary>
        static FadeParams Fade(bool giveControlBack)
        {
            var fade = (FadeParams)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(FadeParams));
            fade.FadeIn = true;
            fade.FadeOut = true;
            fade.GiveControlToPlayerAtEnd = giveControlBack;
            fade.FadeInTransitionTime = 0.5f;
            fade.FadeOutTransitionTime = 0.5f;
            fade.BeforeFadeOutTime = 0.5f;
            return fade;
        }

        /// <summary>What some windows hold beyond single references: the workstation's two rows of buildings; the
        /// tutorial's buttons turn its pages; the weather's icons lie in the holder among whose children the clock shows
        /// today's.</summary>
        static void WindowContents()
        {
            UiTutorial tutorial = Object.FindObjectOfType<UiTutorial>();
            tutorial.ContinueButton.onClick.AddListener(tutorial.NextStep);
            tutorial.BackButton.onClick.AddListener(tutorial.PreviousStep);
            UiWindowWorkstation workstation = Object.FindObjectOfType<UiWindowWorkstation>();
            workstation.RowsHolder = new[] { Make.Child(workstation.transform, "Row1").transform, Make.Child(workstation.transform, "Row2").transform };
            UiWeather weather = Object.FindObjectOfType<UiWeather>();
            Under(weather.WeatherGrahpicsHolder.gameObject, weather.Dry.transform, weather.Sunny.transform, weather.Cloudy.transform, weather.Rain.transform,
                weather.Storm.transform, weather.ClearSky.transform);
        }

        /// <summary>
        /// The windows start closed: opening one shows it (UiBaseObject.ChangeActivity; the trade window's Init). The
        /// tutorial, options, economy summary and load windows show an inner panel instead, and the map listens for its key
        /// while closed, so these stay active with their panels hidden.
        /// </summary>
        static void HideWindows()
        {
            foreach (UiBaseWindow window in UiManager.Instance.GetComponentsInChildren<UiBaseWindow>(true))
            {
                if (window is UiMap) continue;
                string inner = window is UiTutorial ? "Panel" : window is UiOptions ? "Holder" : window is UiWindowEconomySummary || window is UiLoadGameWindow ? "Window" : null;
                if (inner == null) window.gameObject.SetActive(false);
                else ((GameObject)window.GetType().GetField(inner).GetValue(window)).SetActive(false);
            }
            Object.FindObjectOfType<UiWindowTrade>().gameObject.SetActive(false);
        }

        static void Ui()
        {
            Canvas canvas = Make.Canvas("MainCanvas", "MainCanvas");
            Transform root = canvas.transform;
            UiManager ui = Place(canvas.gameObject.AddComponent<UiManager>());
            ui.Canvas = canvas;
            ui.ObjectButtonsHolder = Make.Child(root, "ObjectButtonsHolder", typeof(RectTransform), typeof(NamedAfterFollowed));
            Make.EventSystem();
            Panel<_UiWindowsManager>(root);
            Panel<UiWeather>(root);
            Panel<UiBastionBattle>(root);
            Panel<UiWindowBastion>(root);
            Panel<UiNotificationsManager>(root).NotificationsDB = Resources.Load<NotificationsDatabase>("NotificationsDatabase");
            Panel<UiSpeechBubbleManager>(root);
            Place(IntroScene.TextEventWindow(root));
            Panel<UiSaveGameMarker>(root);
            TooltipManager tooltips = Panel<TooltipManager>(root);
            tooltips.Canvas = canvas;
            tooltips.TooltipsPrefabs = new[]
            {
                Tooltip<LabelTooltipBehaviour>(TooltipModel.Label),
                Tooltip<LabelWithHeaderTooltipBehaviour>(TooltipModel.LabelWithHeader),
                Tooltip<StatusIconTooltipBehaviour>(TooltipModel.StatusIcon),
                Tooltip<NotificationTooltipBehaviour>(TooltipModel.Notification),
                Tooltip<DistrictTooltipBehaviour>(TooltipModel.District),
                Tooltip<CharacterProfessionTooltipBehaviour>(TooltipModel.CharacterNameProfessionPerks),
                Tooltip<CharacterPerksInfoTooltipBehaviour>(TooltipModel.CharacterPerkInfo),
            };
            FadeController fade = Panel<FadeController>(root);
            fade.DeadCharacterOnScavenge = Fade(true);
            fade.StayInCastleFade = Fade(true);
            fade.StartNightChoices = Fade(false);
            fade.ScavengeEnd = Fade(true);
            fade.EndGame = Fade(false);
            fade.SkipTimeFade = Fade(true);
            fade.SkipTimeFade.TimeSkip = true;
            Place(MenuStartScene.Options(root));
            Panel<UiLoadGameWindow>(root);
            Panel<UiOffscreenCharacterMiniaturesController>(root).UiOffscreenCharacterMiniuaturePrefab = OffscreenMiniature();
        }

        /// <summary>
        /// The miniature of a character off the screen (UiOffscreenCharacterMiniaturesController keeps one for each playable
        /// character in UiManager.CharacterMiniaturesHolder, shown at the screen's edge toward the character): the character's
        /// portrait on a button that selects the character and centres the camera on them, and the area that keeps the
        /// miniatures apart along the edge.
        /// </summary>
        static UiOffscreenCharacterMiniuature OffscreenMiniature()
        {
            return Make.UiPrefab("UiOffscreenCharacterMiniuature", go =>
            {
                UiOffscreenCharacterMiniuature miniature = go.AddComponent<UiOffscreenCharacterMiniuature>();
                miniature.RectTransform = (RectTransform)go.transform;
                miniature.RectTransform.sizeDelta = new Vector2(50f, 50f);
                miniature.CharacterPortrait = Make.Child<Image>(go.transform, "CharacterPortrait");
                miniature.OverlapCollider = (RectTransform)Make.Child(go.transform, "OverlapCollider").transform;
                miniature.OverlapCollider.sizeDelta = miniature.RectTransform.sizeDelta;
                miniature.ScreenOffset = (RectTransform)Make.Child(go.transform, "ScreenOffset").transform;
                miniature.ScreenOffset.sizeDelta = Vector2.zero;
                Button button = go.AddComponent<Button>();
                Dress(button);
                PersistentCall.Add(button, "onClick", miniature, "MiniatureClick");
                FillSerializedDefaults(go, true);
            }).GetComponent<UiOffscreenCharacterMiniuature>();
        }
    }
}
