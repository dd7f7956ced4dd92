// The scene IntroScene, the trailer and the intro story: its root objects, from the game's own classes.
//   IntroController                       records the intro's choices in its GameData (persistent once loaded)
//   Canvas/Trailer                        the trailer (TrailerVideoPlayer, VideoPlayer, AudioSource)
//   Canvas/Trailer/Skip/Circle            fills while the right mouse button is held; full after 1 s skips
//   Canvas/TextEvent                      the intro story's window (UiTextEventsManager, UiSketchTransition)
//   Canvas/TextEvent/Window/Text          the narration: one Paragraph1, Paragraph2 ... a paragraph
//   Canvas/TextEvent/Window/Options       the player's choices: Option1, Option2 ...
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using Elvivia.Windows;

namespace Start
{
    public static class IntroScene
    {
        /// <summary>Length of the trailer, in seconds of game time.</summary>
        public const double TrailerSeconds = 30.0;

        public static void Build()
        {
            // IntroController lives in this scene: its Awake subscribes to SceneLoader.OnIntroSceneLoaded,
            // which runs before sceneLoaded is raised for this scene; it resets the time scale on each
            // intro load and stays on (DontDestroyOnLoad) for the main scene to read its GameData.
            // A later intro keeps that one and gets no copy (the copy would destroy itself but still
            // subscribe, and the intro would play twice); the time scale is reset as the copy's Awake would.
            if (Object.FindObjectOfType<IntroController>() == null) Make.Root<IntroController>("IntroController");
            else Time.timeScale = 1f;
            Make.Root<RootNodeManager>("RootNodeManager");
            Make.EventSystem();

            Canvas canvas = Make.Canvas("Canvas", null);
            TextEventWindow(canvas.transform);
            Trailer(canvas.transform);
        }

        /// <summary>The trailer: a video with its sound, a black mask that fades, and the hold-to-skip circle.</summary>
        static void Trailer(Transform parent)
        {
            GameObject go = Make.Child(parent, "Trailer", typeof(VideoPlayer), typeof(AudioSource));
            TrailerVideoPlayer trailer = go.AddComponent<TrailerVideoPlayer>();
            trailer.VideoClip = new VideoClip("IntroTrailer", TrailerSeconds);
            trailer.VideoPlayer = go.GetComponent<VideoPlayer>();
            trailer.VideoPlayer.clip = trailer.VideoClip;
            trailer.AudioSource = go.GetComponent<AudioSource>();
            trailer.Image = Make.Child<RawImage>(go.transform, "Video");
            trailer.Image.color = Color.black;

            trailer.BlackMask = Make.Child(go.transform, "BlackMask", typeof(Image), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            trailer.BlackMask.GetComponent<Image>().color = Color.black;
            trailer.BlackMask.blocksRaycasts = false;

            trailer.SkippingHolder = Make.Child(go.transform, "Skip");
            trailer.SkippingCircle = Make.Child<Image>(trailer.SkippingHolder.transform, "Circle");
            trailer.SkippingCircle.type = Image.Type.Filled;
            trailer.SkippingCircle.fillMethod = Image.FillMethod.Radial360;
            trailer.SkippingCircle.fillAmount = 0f;
            Make.Label(trailer.SkippingHolder.transform, "Label", "Hold the right mouse button to skip");
            trailer.SkippingHolder.SetActive(false);
        }

        /// <summary>
        /// The text-event window (UiTextEventsManager with its sketch transition, narration and option
        /// buttons) under <paramref name="parent"/>; any scene that runs text events can hold it.
        /// </summary>
        public static UiTextEventsManager TextEventWindow(Transform parent)
        {
            GameObject go = Make.Child(parent, "TextEvent");
            UiTextEventsManager events = go.AddComponent<UiTextEventsManager>();
            UiSketchTransition sketch = go.AddComponent<UiSketchTransition>();
            events.SketchTransitions = sketch;

            events.ExpeditionEventBackground = Make.Child(go.transform, "Background");
            Material fade = new Material(Shader.Find("UI/SketchTransition")) { name = "SketchTransition" };
            sketch.DefaultTransitionMaterial = fade;
            sketch.OldSketch = Make.Child<Image>(events.ExpeditionEventBackground.transform, "OldSketch");
            sketch.NewSketch = Make.Child<Image>(events.ExpeditionEventBackground.transform, "NewSketch");
            sketch.OldSketch.material = fade;
            sketch.NewSketch.material = fade;
            events.ExpeditionDecorators = Make.Child(go.transform, "Decorators", typeof(Image));

            events.ExpeditionEventOptions = Make.Child(go.transform, "Window");
            events.ParagraphsHolder = Make.Child(events.ExpeditionEventOptions.transform, "Text", typeof(NumberedChildren)).transform;
            events.ParagraphsHolder.GetComponent<NumberedChildren>().Prefix = "Paragraph";
            sketch.TextWindow = Make.Child<Image>(events.ExpeditionEventOptions.transform, "TextFade");
            sketch.TextWindow.raycastTarget = false;
            events.ButtonsHolder = Make.Child(events.ExpeditionEventOptions.transform, "Options", typeof(NumberedChildren)).transform;
            events.ButtonsHolder.GetComponent<NumberedChildren>().Prefix = "Option";

            sketch.BlackWindow = Make.Child<Image>(go.transform, "BlackWindow");
            sketch.BlackWindow.color = new Color(0f, 0f, 0f, 0f);
            sketch.BlackWindow.raycastTarget = false;

            events.UiParagraphDescriptionPrefab = ParagraphPrefab();
            events.UiExpeditionEventButtonPrefab = OptionPrefab();

            events.ExpeditionEventBackground.SetActive(false);
            events.ExpeditionDecorators.SetActive(false);
            events.ExpeditionEventOptions.SetActive(false);
            return events;
        }

        static UiParagraphDescription ParagraphPrefab()
        {
            GameObject prefab = Make.UiPrefab("Paragraph", go =>
            {
                UiParagraphDescription paragraph = go.AddComponent<UiParagraphDescription>();
                paragraph.ParagraphText = go.AddComponent<TextMeshProUGUI>();
                paragraph.TextMeshProFader = go.AddComponent<TextMeshProFader>();
            });
            return prefab.GetComponent<UiParagraphDescription>();
        }

        static UiExpeditionEventButton OptionPrefab()
        {
            GameObject prefab = Make.UiPrefab("Option", go =>
            {
                go.AddComponent<Image>();
                Button button = go.AddComponent<Button>();
                button.targetGraphic = go.GetComponent<Image>();
                UiExpeditionEventButton option = go.AddComponent<UiExpeditionEventButton>();
                option.Button = button;
                option.ButtonText = Make.Child<TextMeshProUGUI>(go.transform, "Text");
                option.ArrowImage = Make.Child<Image>(go.transform, "Arrow");
                option.HighlightedImage = Make.Child<Image>(go.transform, "Highlight");
                option.TextEventButtonFader = go.AddComponent<TextEventButtonFader>();
            });
            return prefab.GetComponent<UiExpeditionEventButton>();
        }

        /// <summary>
        /// Names the children that the game instantiates under a holder by their order (Option1,
        /// Option2 ...), so that a typed line can point at one; the game never reads these names.
        /// </summary>
        public sealed class NumberedChildren : MonoBehaviour
        {
            public string Prefix = "Item";

            void LateUpdate()
            {
                for (int i = 0; i < transform.childCount; i++)
                    transform.GetChild(i).name = Prefix + (i + 1);
            }
        }
    }
}
