/*
 * Shows one save session and lets the player load its last or previous day or delete the session
 * folder. Init compares the save's version with the running game's version. On a mismatch it shows
 * the wrong-version panel, whose button loads the data using the save's own version. On a match it
 * loads the data at once. Both paths end in ShowCorrectVersion, which labels and wires the buttons
 * from the stored paths. Deletion waits for confirmation and is reported through OnSessionRemoved.
 */
using System;
using System.IO;
using PrineRel;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiSingleSaveInfoWindow : MonoBehaviour
{
    public event Action OnSessionRemoved;

    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI DescriptionText;
    public Button LoadLastSaveButton;
    public Button LoadPreviousSaveButton;
    public Button RemoveCurrentSaveButton;
    public Button ReimportCurrentSaveButton;
    public GameObject CorrectVersion;
    public GameObject WrongVersion;
    
    
    private TextMeshProUGUI _loadLastSaveButtonText;
    private TextMeshProUGUI _loadPreviousSaveButtonText;
    private TextMeshProUGUI _removeCurrentSaveButtonText;
    
    private string _lastSavePath;
    private string _previousSavePath;
    private string _parentFolderPath;
    /// <summary>
    /// Label prefix used when a path is known; the day is the file name, so a save named 12 gives
    /// "Load day 12".
    /// </summary>
    private string _loadSelectedDay = "Load day";

    public void Init(string lastSavePath, string previousSavePath, string parentFolderPath)
    {
        _lastSavePath = lastSavePath;
        _previousSavePath = previousSavePath;
        _parentFolderPath = parentFolderPath;
        int day;
        var currentVersion = StaticTagFinder.SaveGameSystem.GetSaveVersionAndDay(_lastSavePath, out day);
        if (currentVersion != StaticTagFinder.GameVersion.ActualGameVersion)
        {
            CorrectVersion.SetActive(false);
            WrongVersion.SetActive(true);
            // Listeners are cleared because Init can run again on the same window; the lambda
            // captures this save's version for the reimport.
            ReimportCurrentSaveButton.onClick.RemoveAllListeners();
            ReimportCurrentSaveButton.onClick.AddListener(
                () =>
                {
                    ReimportGameVersion(currentVersion);
                }
            );
        }
        else
        {
            StaticTagFinder.SaveGameSystem.LoadGameData(_lastSavePath, currentVersion, true);
            ShowCorrectVersion();
        }
        gameObject.SetActive(true);
    }

    private void ShowCorrectVersion()
    {
        CorrectVersion.SetActive(true);
        WrongVersion.SetActive(false);
        // Labels are looked up on every call, taking the first TextMeshProUGUI found under each
        // button.
        _loadLastSaveButtonText = LoadLastSaveButton.GetComponentInChildren<TextMeshProUGUI>();
        _loadPreviousSaveButtonText = LoadPreviousSaveButton.GetComponentInChildren<TextMeshProUGUI>();
        _removeCurrentSaveButtonText = RemoveCurrentSaveButton.GetComponentInChildren<TextMeshProUGUI>();

        SetTextBasedOnPath(_lastSavePath, _loadLastSaveButtonText,"Load");
        SetTextBasedOnPath(_previousSavePath, _loadPreviousSaveButtonText,"Load previous day");
        
        SetButtonBehaviour(_lastSavePath, LoadLastSaveButton,
            () =>
            {
                SetIntroSceneProperlyAndLoadGame(_lastSavePath);
            }
        );
        SetButtonBehaviour(_previousSavePath, LoadPreviousSaveButton,
            () =>
            {
                SetIntroSceneProperlyAndLoadGame(_previousSavePath);
            }
        );
        // Unlike the load buttons, the remove button checks the session folder as a directory
        // rather than as a file.
        SetButtonBehaviour(_parentFolderPath, RemoveCurrentSaveButton,
            RemoveSave, false);

        // In iron mode the previous-day button is hidden regardless of its path.
        LoadPreviousSaveButton.gameObject.SetActive(!StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.Ironmode);
    }
    
    public void ReimportGameVersion(FormatterVersion currentVersion)
    {
        StaticTagFinder.SaveGameSystem.LoadGameData(_lastSavePath, currentVersion, true);
        ShowCorrectVersion();
    }

    private void SetTextBasedOnPath(string path, TextMeshProUGUI textMeshPro, string defaultValue)
    {
        if (string.IsNullOrEmpty(path))
        {
            textMeshPro.text = defaultValue;
        }
        else
        {
            textMeshPro.text = string.Format("{0} {1}",_loadSelectedDay, Path.GetFileNameWithoutExtension(path));
        }
    }
    
    /// <summary>
    /// Each call clears old listeners. The button becomes interactable and gets callAction only if
    /// path is non-empty and exists: as a file by default, or as a directory when
    /// checkExistingAsFile is false.
    /// </summary>
    private void SetButtonBehaviour(string path, Button button, UnityAction callAction, bool checkExistingAsFile = true)
    {
        button.onClick.RemoveAllListeners();
        if (String.IsNullOrEmpty(path))
        {
            button.interactable = false;
        }
        else
        {
            bool canContinue = false;
            if (checkExistingAsFile)
            {
                if (File.Exists(path))
                {
                    canContinue = true;
                }
            }
            else
            {
                if (Directory.Exists(path))
                {
                    canContinue = true;
                }
            }
            if (canContinue)
            {
                button.interactable = true;
                button.onClick.AddListener(callAction);
            }
            else
            {
                button.interactable = false;
            }
        }
    }

    private void RemoveSave()
    {
        // Nothing is deleted until the player confirms in the decision window. The delete is
        // recursive, and afterwards the window hides itself and raises OnSessionRemoved.
        if (!string.IsNullOrEmpty(_parentFolderPath) && Directory.Exists(_parentFolderPath))
        {
            StaticTagFinder.UiWindowDecision.Init(
                () =>
                {
                    Directory.Delete(_parentFolderPath, true);
                    gameObject.SetActive(false);
                    if (OnSessionRemoved != null)
                    {
                        OnSessionRemoved();
                    }
                },
                "Are you sure you want to remove this save session? It cannot be undone");
        }
        else
        {
            Debug.LogError(
                "[UiSingleSaveInfoWindow] Directory to remove is null or empty or does not exist");
        }
    }

    private void SetIntroSceneProperlyAndLoadGame(string path)
    {
    }
}
