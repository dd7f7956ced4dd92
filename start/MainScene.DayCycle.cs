// The scene SiegeMainScene: the end of the day. The night-choices window (a row a character with the four night
// jobs as toggles), the day summary and the end of the game.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// Names the rows of the night-choices window after their character's name as the player reads it ("Mira"), so
        /// that a typed line can point at one; the game never reads these names.
        /// </summary>
        public sealed class NamedAfterNightCharacter : MonoBehaviour
        {
            void LateUpdate()
            {
                foreach (Transform child in transform)
                {
                    UiNightTaskCharacterPanel row = child.GetComponent<UiNightTaskCharacterPanel>();
                    if (row == null || row.Character == null) continue;
                    string name = LanguageManager.Translate(row.Character.NameTag);
                    if (child.name != name) child.name = name;
                }
            }
        }

        /// <summary>Names the eating buttons of a building's panel after the food each one offers ("ItemBread"), so that a
        /// typed line can point at one; the game never reads these names.</summary>
        public sealed class NamedAfterFood : MonoBehaviour
        {
            static readonly FieldInfo s_ItemId = typeof(UiItemInteractionButton).GetField("_itemId", BindingFlags.Instance | BindingFlags.NonPublic);

            void LateUpdate()
            {
                foreach (UiItemInteractionButton button in GetComponentsInChildren<UiItemInteractionButton>())
                {
                    Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID((int)s_ItemId.GetValue(button));
                    if (item != null && button.name != item.Name) button.name = item.Name;
                }
            }
        }

        static void DayCycle()
        {
            // The characters' needs: the hourly and daily changes of hunger, thirst and fatigue, with the daily course of
            // sickness and wounds.
            BaseStatisticChange needs = Place(Make.Root<BaseStatisticChange>("BaseStatisticChange"));
            needs.SicknessChange = needs.gameObject.AddComponent<SicknessChange>();
            needs.WoundChange = needs.gameObject.AddComponent<WoundChange>();
            // What a character leaves when it dies.
            GamePrefabs.CharacterBody(Object.FindObjectOfType<CharactersManager>().CharacterPrefab);

            UiWindowNightChoices night = Object.FindObjectOfType<UiWindowNightChoices>();
            night.UiCharacterButtonPrefab = NightChoicesRow();
            night.CharacterButtonsHolder.gameObject.AddComponent<NamedAfterNightCharacter>();
            night.PlayerBackpackSlotsHolder.gameObject.AddComponent<NamedAfterItem>();
            night.StartNightButton.onClick.AddListener(night.GoClick);
            // The scavenger's panel: Start (to the chosen spawn point) and Back (to the characters), each with its text. Start
            // also ends the map's choosing of a spawn point (the chosen one stays readable).
            Button start = Make.Button(night.ScavengerPanel.transform, "StartScavenge", night.StartScavengeClick);
            start.onClick.AddListener(Object.FindObjectOfType<UiMap>().StartScavengeClick);
            night.StartScavengeButtonText.transform.SetParent(start.transform, false);
            Button back = Make.Button(night.ScavengerPanel.transform, "Back", night.BackClick);
            night.BackButtonText.transform.SetParent(back.transform, false);

            // The night map: the map's image holder (the parchment with its marks, Night() lays it out), which the window
            // borrows; its spawn points' marks are named as the map's own (a click selects one).
            night.MapHolder.gameObject.AddComponent<MapMarksNamed>();

            // A building's panel holds its eating place's buttons, one a food, in holders of their own.
            UiInteractionPanel panel = UiManager.Instance.UiInteractionPanelPrefab;
            EngineHost.MakePrefab(() =>
            {
                Transform eating = Make.Child(panel.transform, "EatingButtons").transform;
                for (int i = 1; i <= 6; i++) panel.EatingButtonHolders.Add(Make.Child(eating, "Holder" + i).transform);
                eating.gameObject.AddComponent<NamedAfterFood>();
                return panel.gameObject;
            });

            // The dormitory's window builds a bed.
            UiWindowDormitory dormitory = Object.FindObjectOfType<UiWindowDormitory>();
            dormitory.CraftButton.onClick.AddListener(dormitory.BuildBedClick);

            // The portrait's biography buttons (read, and a new entry to read) open the biography.
            UiCharacterPanel portrait = Object.FindObjectOfType<UiCharacterPanel>();
            portrait.Bio.onClick.AddListener(portrait.ShowBio);
            portrait.BioNewEntry.onClick.AddListener(portrait.ShowBio);
            // The work icon is the picture of the portrait's work button, which stops the selected character's work.
            UiCharacterPortrait work = portrait.UiCharacterPortrait;
            work.WorkIcon.transform.SetParent(work.WorkButton.transform, false);
            work.WorkButton.onClick.AddListener(work.WorkIconBreakWork);

            // The day summary: Start new day with its text (hidden while the battle history is read); its end-of-demo panel
            // shows only when a demo ends.
            UiWindowDaySummary summary = Object.FindObjectOfType<UiWindowDaySummary>();
            summary.UiStartNewDayButtonTexts = new[] { Make.Child<TMPro.TextMeshProUGUI>(summary.StartNewDayButton.transform, "Text") };
            summary.StartNewDayButtonObjects = new[] { summary.StartNewDayButton.gameObject };
            summary.FinishDemoPanel.gameObject.SetActive(false);
            // Each panel's texts lie in its holder, which the summary shows for its kind of night (the battle's panel also
            // holds the result's image, counters, damaged items and log).
            Under(summary.CalmPanelHolder, summary.CalmSummaryHeaderText, summary.CalmSummaryDescriptionText);
            Under(summary.IncomingBattlePanelHolder, summary.IncomingBattleSummaryHeaderText, summary.IncomingBattleSummaryDescriptionText);
            Under(summary.AlertLevelRaisedPanelHolder, summary.AlertLevelSummaryHeaderText, summary.AlertLevelSummaryDescriptionText);
            Under(summary.CharacterDiedPanelHolder, summary.CharacterDiedSummaryHeaderText, summary.CharacterDiedSummaryDescriptionText);
            Under(summary.ScavengeKillPanelHolder, summary.ScavengeKillSummaryHeaderText, summary.ScavengeKillSummaryDescriptionText);
            Under(summary.BattlePanelHolder, summary.BattleSummaryHeaderText, summary.BattleSummaryDescriptionText, summary.BattleSummaryDestroyedItemsHeaderText,
                summary.BattleResultImage, summary.BattleCountersHolder, summary.ItemsHolder, summary.BattleLogText, summary.BattleLogsHolder);

            EndGame();

            // The time skip's button sits by the clock, hidden until the afternoon of a later day shows it.
            TimeSkipController skip = Object.FindObjectOfType<TimeSkipController>();
            skip.TimeSkipButton.transform.SetParent(Object.FindObjectOfType<UiWeather>().transform, false);
            skip.TimeSkipButton.onClick.AddListener(skip.TimeSkipBtnClick);
            skip.TimeSkipButton.gameObject.SetActive(false);
            // The night hides the panel that holds the character cards (the holder's parent), not the whole canvas.
            Transform cards = UiManager.Instance.CharacterCardsHolder;
            cards.SetParent(Make.Child(cards.parent, "CharacterCards").transform, false);
        }

        /// <summary>
        /// The end of the game: the main panel (background, the won or lost text, the options with Continue to the summary,
        /// and the chronicle of notes), and the summary with Load game, Main menu and Credits; both start hidden.
        /// </summary>
        static void EndGame()
        {
            UiEndGame end = Object.FindObjectOfType<UiEndGame>();
            Transform main = end.MainPanel.transform;
            foreach (Component part in new Component[] { end.Bg, end.DescriptionText, end.GameEndOptionsPanel.transform, end.SummaryNotesPanel.transform })
                part.transform.SetParent(main, false);
            foreach (Component part in new Component[] { end.SummaryNotesHeaderText, end.SummaryNotesSubHeaderText, end.ScrollRect, end.NotesHolder, end.ScrollbarHolder.transform, end.EndOptionsHolder, end.HoldToSkip })
                part.transform.SetParent(end.SummaryNotesPanel.transform, false);
            Button goOn = Make.Button(end.GameEndOptionsPanel.transform, "Continue", end.ContinueClick);
            end.ContinueButtonText.transform.SetParent(goOn.transform, false);
            Make.Label(Make.Button(end.EndOptionsHolder, "Continue", end.ContinueClick).transform, "Text", LanguageManager.Translate("GuiGameSummary"));
            // The chronicle's notes (two layouts in turn, as the game alternates them) and the spacers around its end.
            end.UiGameSummaryNotePrefabs = new[] { UiPrefab<UiGameSummaryNote>("UiGameSummaryNotePrefab") };
            end.EndScrollSpacer = (RectTransform)Make.UiPrefab("EndScrollSpacer", go => { }).transform;
            end.MainPanel.SetActive(false);

            UiGameSummaryPanel summary = end.UiGameSummaryPanel;
            SummaryButton(summary.LoadGameButtonGO, "LoadGameButton", "GuiLoadGame", summary.LoadGameClick);
            SummaryButton(summary.BackToMenuLoseButtonGO, "BackToMenuButton", "GuiMainMenu", summary.BackToMenuClick);
            SummaryButton(summary.BackToMenuWinButtonGO, "BackToMenuAfterWinButton", "GuiMainMenu", summary.BackToMenuClick);
            SummaryButton(summary.CreditsButtonGO, "CreditsButton", "GuiCredits", summary.CreditsClick);
            summary.gameObject.SetActive(false);
        }

        /// <summary>Puts <paramref name="parts"/> in <paramref name="holder"/>, where the editor's hierarchy has them.</summary>
        static void Under(GameObject holder, params Component[] parts)
        {
            foreach (Component part in parts) part.transform.SetParent(holder.transform, false);
        }

        static void SummaryButton(GameObject go, string name, string term, UnityEngine.Events.UnityAction onClick)
        {
            go.name = name;
            Button button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            button.onClick.AddListener(onClick);
            Make.Label(go.transform, "Text", LanguageManager.Translate(term));
        }

        /// <summary>A character's row in the night-choices window: the name, portrait, statuses and a toggle a night job
        /// (Scavenge, Scout, SleepOnGround, SleepInBed), whose change calls the toggle's OnSelect.</summary>
        static UiNightTaskCharacterPanel NightChoicesRow()
        {
            GameObject prefab = MakePrefabObject("UiCharacterButtonPrefab", true, go =>
            {
                UiNightTaskCharacterPanel row = go.AddComponent<UiNightTaskCharacterPanel>();
                row.UiNightChoiceToggles = new List<UiNightChoiceToggle>();
                foreach (NightJob job in new[] { NightJob.Scavenge, NightJob.Scout, NightJob.SleepOnGround, NightJob.SleepInBed })
                {
                    GameObject option = Make.Child(go.transform, job.ToString());
                    UiNightChoiceToggle choice = option.AddComponent<UiNightChoiceToggle>();
                    Toggle toggle = option.AddComponent<Toggle>();
                    Dress(toggle);
                    choice.NightJob = job;
                    SetSerialized(choice, "_controller", row);
                    SetSerialized(choice, "_toggle", toggle);
                    Wire(choice, 3, new List<System.Type> { typeof(UiNightChoiceToggle) }, true, go.transform);
                    PersistentCall.Add(toggle, "onValueChanged", choice, "OnSelect");
                    row.UiNightChoiceToggles.Add(choice);
                }
                Wire(row, 5, new List<System.Type> { typeof(UiNightTaskCharacterPanel) }, true, go.transform);
            });
            return prefab.GetComponent<UiNightTaskCharacterPanel>();
        }

        static void SetSerialized(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
