/*
 * Renders one save session row and loads the chosen day. Init picks one of three states: an
 * unreadable or prologue-error save with only a remove button; an outdated version with upgrade
 * and remove buttons; or a current version with a day dropdown. Choosing a dropdown entry sets
 * SelectedSavePath, which reads that save and refreshes the character portraits. LoadGame then
 * loads the selected path. Removals call onRemove with true so the owning list rebuilds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Siege;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiSingleSavedItem : MonoBehaviour
{
    /// <summary>
    /// Set by Init and replaced on each SelectedSavePath change; the load window sorts rows by its
    /// Date.
    /// </summary>
    public ConsistentDataSaveGameRow ConsistentDataSaveGameRow { get; private set; }
    public TextMeshProUGUI HeaderText;
    public Transform CharactersPanel;
    public UiSingleSavedItemSingleCharacter SingleCharacterPrefab;
    public Button RemoveSave;

    public TextMeshProUGUI OldVersionHeaderText;
    public TextMeshProUGUI OldVersionCurrentDayLabel;
    public TextMeshProUGUI OldVersionText;
    public Button OldVersionUpdateButton;
    public Button OldVersionRemoveSave;

    public TMP_Dropdown DaysDropdown;
    public GameObject CorrectVersion;
    public GameObject OldVersion;

    private string _headerText;
    private string _lastSavePath;
    private string _parentFolderPath;
    private string _latestDayTranslation;

    private List<UiSingleSavedItemSingleCharacter> _spawnedCharacters =
        new List<UiSingleSavedItemSingleCharacter>();

    /// <summary>
    /// Maps each dropdown option index to its save path, filled in the same newest-first order as
    /// the options.
    /// </summary>
    private Dictionary<int, string> _dropdownIndexToPath = new Dictionary<int, string>();

    private string selectedSavePath_;

    /// <summary>
    /// Assigning reads the save and reuses portrait widgets by index. All widgets are hidden, then
    /// the first N are set up again, which reactivates them. New widgets are spawned only past the
    /// existing count; with 4 widgets and 2 characters, widgets 0 and 1 reappear and 2 and 3 stay
    /// hidden.
    /// </summary>
    private string SelectedSavePath
    {
        get { return selectedSavePath_; }
        set
        {
            selectedSavePath_ = value;
            ConsistentDataSaveGameRow = StaticTagFinder.SaveGameSystem.GetConsistantData(selectedSavePath_);
            foreach (UiSingleSavedItemSingleCharacter spawnedCharacter in _spawnedCharacters)
            {
                spawnedCharacter.gameObject.SetActive(false);
            }
            for (int i = 0; i < ConsistentDataSaveGameRow.CharacterData.Count; i++)
            {
                UiSingleSavedItemSingleCharacter spawned;
                if (i >= _spawnedCharacters.Count)
                {
                    spawned = Instantiate(SingleCharacterPrefab, CharactersPanel);
                    _spawnedCharacters.Add(spawned);
                }
                spawned = _spawnedCharacters[i];
                spawned.Setup(ConsistentDataSaveGameRow.CharacterData[i].Name,
                    ConsistentDataSaveGameRow.CharacterData[i].AvatarName,
                    ConsistentDataSaveGameRow.CharacterData[i].ProfessionTag);
            }
        }
    }

    private void Start()
    {
        HeaderText.text =
            !string.IsNullOrEmpty(_headerText) ? _headerText : "SAVE TEXT SAMPLE";
    }

    public void Init(
        ConsistentDataSaveGameRow data,
        string parentFolderPath,
        Action<bool> onRemove
    )
    {
        // This row offers removal only in the MenuStart scene.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MenuStart")
        {
            RemoveSave.gameObject.SetActive(false);
        }
        // Null data means the save could not be read; the second condition selects the prologue
        // error text. Both show the old-version panel with only a remove button and return before
        // any header or dropdown is built.
        if (data == null || (!data.PrologueOrDemo && PetsManager.IsPtaki))
        {
            OldVersionHeaderText.text =
                string.Format(
                    data == null
                        ? LanguageManager.Translate("GuiSaveCorrupted")
                        : LanguageManager.Translate("GuiPrologueSaveErrorTitle")
                );
            OldVersionRemoveSave.onClick.RemoveAllListeners();
            OldVersionRemoveSave.onClick.AddListener(
                () =>
                {
                    // Passing true forces the owning list to rebuild even though it is already
                    // initialized.
                    StaticTagFinder.SaveGameSystem.RemoveSave(parentFolderPath, () => { onRemove(true); });
                }
            );
            OldVersion.SetActive(true);
            CorrectVersion.SetActive(false);
            OldVersionUpdateButton.gameObject.SetActive(false);
            OldVersionCurrentDayLabel.text = string.Empty;
            OldVersionText.GetComponent<TranslateTextComponent>().enabled = false;
            if (data != null)
            {
                OldVersionText.text = LanguageManager.Translate("GuiPrologueSaveError");
            }
            else
            {
                OldVersionText.text = LanguageManager.Translate("GuiSaveIncompatible");
            }
            _parentFolderPath = parentFolderPath;
            return;
        }

        string modGameSuffix = string.Empty;
        if (data.Mod)
        {
            modGameSuffix = "[Mod]";
        }
        else if (data.NewGamePlus)
        {
            if (data.IronMode)
            {
                modGameSuffix = string.Format("[{0}, {1}]", LanguageManager.Translate("GuiNewGameMainScenarioPlus"),
                    LanguageManager.Translate("GuiNewGameDifficultyIronMode"));
            }
            else
            {
                modGameSuffix = string.Format("[{0}]", LanguageManager.Translate("GuiNewGameMainScenarioPlus"));
            }
        }

        string branchText = string.Empty;
        // The branch suffix appears only when this game number has more than one recorded branch.
        // Game 3, branch 2 with a highest branch of 2 shows "3.2"; a single branch shows "3".
        int highestBranchForThisGame = GlobalDataSave.GetInt("GameNumberBranch" + data.GameNumber);
        if (highestBranchForThisGame > 1)
        {
            branchText = string.Format(".{0}", data.GameBranchNumber);
        }

        _headerText = string.Format("{0} {1}{2} - {3} {4} {5}",
            LanguageManager.Translate("GuiGame"), data.GameNumber, branchText,
            data.Mod ? data.GameName : LanguageManager.Translate("GuiBaseGame"),
            modGameSuffix,
            new DateTime(data.Date).ToString("yyyy-MM-dd"));
        _parentFolderPath = parentFolderPath;
        ConsistentDataSaveGameRow = data;
        RemoveSave.onClick.RemoveAllListeners();
        RemoveSave.onClick.AddListener(
            () =>
            {
                StaticTagFinder.SaveGameSystem.RemoveSave(_parentFolderPath, () => { onRemove(true); });
            }
        );

        // Saves from another game version get upgrade and remove buttons instead of the day
        // dropdown.
        if (StaticTagFinder.GameVersion.ActualGameVersion != ConsistentDataSaveGameRow.GameVersion)
        {
            OldVersion.SetActive(true);
            CorrectVersion.SetActive(false);
            OldVersionHeaderText.text = _headerText;
            string textToShow = LanguageManager.Translate("GuiDay");
            textToShow = textToShow.Replace("#", data.Day.ToString());
            OldVersionCurrentDayLabel.text = textToShow;
            OldVersionRemoveSave.onClick.AddListener(
                () =>
                {
                    StaticTagFinder.SaveGameSystem.RemoveSave(_parentFolderPath, () => { onRemove(true); });
                }
            );
            OldVersionUpdateButton.onClick.AddListener(
                () =>
                {
                    // The first callback restores the list's scroll position. The second re-reads
                    // the last save returned for the folder and re-runs Init with it, which can
                    // then take the current-version path.
                    StaticTagFinder.SaveGameSystem.LoadAndUpgradeIfAgreedGameWithConfirmationWindow(parentFolderPath, 
                        data.GameVersion, true, false, () =>
                    {
                        StaticTagFinder.UiLoadGameWindow.CacheAndInvokeLastScrollPosition();
                    }, () =>
                    {
                        string[] allFiles =
                            StaticTagFinder.SaveGameSystem.FileManager.GetAllSavesInDirectory(parentFolderPath);
                        data = StaticTagFinder.SaveGameSystem.GetConsistantData(allFiles[allFiles.Length - 1]);
                        Init(data, parentFolderPath, onRemove);
                    });
                }
            );
        }
        else
        {
            var allSaves = StaticTagFinder.SaveGameSystem.FileManager.GetAllSavesInDirectory(parentFolderPath);
            int[] days = new int[allSaves.Length];
            int maxDay = -1;
            int maxDayIndex = -1;
            List<DropdownToSave> dropdownToSave = new List<DropdownToSave>();
            // Integer file names give the day and may become the latest save; other names are
            // listed as day 1 but never become latest. For example, files 2, 7 and x give entries
            // 7, 2, 1, and _lastSavePath is file 7.
            for (int i = 0; i < allSaves.Length; i++)
            {
                string fileName = Path.GetFileNameWithoutExtension(allSaves[i]);
                int convertedDay;
                if (int.TryParse(fileName, out convertedDay))
                {
                    days[i] = convertedDay;
                    AddToDaysDictionary(convertedDay);
                    if (convertedDay > maxDay)
                    {
                        maxDay = convertedDay;
                        maxDayIndex = i;
                    }
                }
                else
                {
                    convertedDay = 1;
                    AddToDaysDictionary(convertedDay);
                }
                dropdownToSave.Add(new DropdownToSave()
                {
                    Day = convertedDay,
                    Path = allSaves[i],
                    Tag = _dayToTag[convertedDay],
                });
            }
            // Sorted by highest day first, so option 0 is the highest day.
            dropdownToSave.Sort();
            if (maxDay > 0)
            {
                _lastSavePath = allSaves[maxDayIndex];
                _latestDayTranslation = _dayToTag[maxDay];
            }
            OldVersion.SetActive(false);
            CorrectVersion.SetActive(true);

            List<string> dropdownOptions = new List<string>();
            for (int i = 0; i < dropdownToSave.Count; i++)
            {
                DropdownToSave temp = dropdownToSave[i];
                dropdownOptions.Add(temp.Tag);
                _dropdownIndexToPath.Add(i, temp.Path);
            }

            // In iron mode the dropdown lists only the first option, and any selection maps to
            // _lastSavePath.
            if (data.IronMode)
            {
                DaysDropdown.AddOptions(new List<string>() {dropdownOptions[0]});
                DaysDropdown.onValueChanged.AddListener(
                    (int i) =>
                    {
                        SelectedSavePath = _lastSavePath;
                    }
                );
                DaysDropdown.value = 0;
            }
            else
            {
                DaysDropdown.AddOptions(dropdownOptions);
                DaysDropdown.onValueChanged.AddListener(
                    (int i) =>
                    {
                        SelectedSavePath = _dropdownIndexToPath[i];
                    }
                );
                DaysDropdown.value = 0;
            }
            // The selection is applied directly, so portraits are filled even if assigning 0
            // raised no change event.
            SelectedSavePath = _dropdownIndexToPath[DaysDropdown.value];
        }
    }

    public void LoadGame()
    {
        // The version read from the selected save is passed along with its path; the last flag is
        // true only in SiegeMainScene.
        ConsistentDataSaveGameRow data = StaticTagFinder.SaveGameSystem.GetConsistantData(SelectedSavePath);
        StaticTagFinder.SaveGameSystem.LoadAndUpgradeIfAgreedGame(SelectedSavePath, data.GameVersion, false, 
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SiegeMainScene");
    }

    /// <summary>
    /// Static cache shared by every row that maps a day number to its translated label; entries are
    /// added on first use and never removed.
    /// </summary>
    private static Dictionary<int, string> _dayToTag = new Dictionary<int, string>();

    private void AddToDaysDictionary(int day)
    {
        if (!_dayToTag.ContainsKey(day))
        {
            _dayToTag.Add(day, LanguageManager.Translate("GuiDay").Replace("#", day.ToString()));
        }
    }
}

public class DropdownToSave : System.IComparable<DropdownToSave>
{
    public string Tag;
    public string Path;
    public int Day;

    public int CompareTo(DropdownToSave other)
    {
        // Orders by Day, highest first: day 3 compared with day 5 returns 1, so 3 sorts after 5;
        // equal days return 0.
        return Day == other.Day ? 0 : Day < other.Day ? 1 : -1;
    }
}
