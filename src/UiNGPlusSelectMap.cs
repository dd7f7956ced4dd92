/*
 * Map window where the player picks the starting scavenge point for a new-game-plus run.
 * InitWindow receives the mod data and the settings object built by UiNewGamePlus. It rebuilds one
 * mark for each scavenge spawner that is the initial spawn point of a layer above zero, and
 * preselects the spawner of layer 1. Each selection writes the chosen spawner's layer into that
 * shared settings object, which UiNewGamePlus passes on when the start button is clicked.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiNGPlusSelectMap : UiMapBase
{
    /// <summary>
    /// Layer whose initial spawn point is preselected when the window opens.
    /// </summary>
    private int _defaultSpawnPointLayer = 1;
    private ModData _gameData;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI BackButtonText;
    public TextMeshProUGUI StartGameButtonText;
    private StartingGameSettings _selectedSettings;

    public RectTransform ScavengeMapMarksHolder;

    void Start()
    {
        HeaderText.text = LanguageManager.Translate("NightJobSelectScavengePointHeader");
        BackButtonText.text = LanguageManager.Translate("GuiBack");
        StartGameButtonText.text = LanguageManager.Translate("GuiStartGame");
    }

    public void StartGameClick()
    {
        // Starting goes through UiNewGamePlus, which holds the same settings object this window
        // edits.
        StaticTagFinder.UiNewGamePlus.StartGameWithSelectedSettings();
    }

    public void BackClick()
    {
        // Returns to the new-game-plus main window before hiding this one.
        StaticTagFinder.MainMenu.ShowNewGamePlusWindow();
        StaticTagFinder.UiNewGamePlus.ShowMainWindow();
        WindowClose();
    }

    public void InitWindow(ModData gameData, StartingGameSettings selectedSettings)
    {
        _selectedSettings = selectedSettings;
        _gameData = gameData;
        gameObject.SetActive(true);
        // The settings must be stored first, because selecting the default mark writes its layer
        // into them.
        SetScavengeSpawners();
    }

    void SetScavengeSpawners()
    {
        // Destroys marks from an earlier opening so that reopening the window does not duplicate
        // them.
        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            Destroy(_uiScavengeMapMarks[i].gameObject);
        }
        _uiScavengeMapMarks.Clear();

        List<ScavengeSpawnerData> scavengeSpawners = _gameData.InteractivesModule.PlacedSmallInteractivesData.FindAll(x => x is ScavengeSpawnerData).Cast<ScavengeSpawnerData>().ToList();
        for (int i = 0; i < scavengeSpawners.Count; i++)
        {
            ScavengeSpawnerData scavengeSpawnerData = scavengeSpawners[i];
            // Only spawners named as a layer's initial spawn point, on a layer above zero, get a
            // mark.
            if (_gameData.ModGeneralSettings.LayerSettings.Exists(x => x.Layer > 0 && x.InitialSpawnPointId == scavengeSpawnerData.ObjectID))
            {
                UiScavengeMapMark scavengeMapStartingPoint = Instantiate(UiScavengeMapMarkPrefab, ScavengeMapMarksHolder);
                scavengeMapStartingPoint.Init(scavengeSpawnerData, this);
                scavengeMapStartingPoint.SetDefaultIconAndBackground();
                scavengeMapStartingPoint.Highlight.SetActive(false);
                SetMarkPosOnMap(scavengeMapStartingPoint, scavengeMapStartingPoint.ScavengeSpawnerData.Position.ToVector3());
                _uiScavengeMapMarks.Add(scavengeMapStartingPoint);
            }
        }
        UiScavengeMapMark preselectedPoint = GetDefaultScavengeSpawnPoint();
        SelectScavengeSpawn(preselectedPoint);
    }

    public override void SelectScavengeSpawn(UiScavengeMapMark uiScavengeMapMark)
    {
        // Clears every highlight first so that only the selected mark ends up highlighted.
        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            _uiScavengeMapMarks[i].Highlight.SetActive(false);
        }
        _selectedScavengeSpawn = uiScavengeMapMark;
        for (int i = 0; i < _uiScavengeMapMarks.Count; i++)
        {
            // Every mark refreshes its mark data; the selected mark is then highlighted, and the
            // others refresh their icon and tooltip.
            _uiScavengeMapMarks[i].SetSelectedMapMarkData();
            if (_uiScavengeMapMarks[i] == _selectedScavengeSpawn)
            {
                _uiScavengeMapMarks[i].SetSelectedMapMarkData();
                _uiScavengeMapMarks[i].Highlight.SetActive(true);
            }
            else
            {
                _uiScavengeMapMarks[i].RefreshIconAndTooltip();
            }
        }
        // Takes the first layer setting whose initial spawn point is this spawner and whose layer
        // is not zero; First throws if none matches.
        _selectedSettings.SetLayer(_gameData.ModGeneralSettings.LayerSettings.First(x => x.InitialSpawnPointId == _selectedScavengeSpawn.ScavengeSpawnerData.ObjectID && x.Layer != 0).Layer);
    }

    protected override UiScavengeMapMark GetDefaultScavengeSpawnPoint()
    {
        List<UiScavengeMapMark> allSpawnPoints = new List<UiScavengeMapMark>(_uiScavengeMapMarks);

        // Looks up the spawn point id assigned to the default layer, then searches the marks for
        // the spawner with that id.
        int scavengeSpawnId = _gameData.ModGeneralSettings.LayerSettings.Find(x => x.Layer == _defaultSpawnPointLayer).InitialSpawnPointId;

        for (int i = 0; i < allSpawnPoints.Count; i++)
        {
            if (allSpawnPoints[i].ScavengeSpawnerData.ObjectID == scavengeSpawnId)
            {
                return allSpawnPoints[i];
            }
        }

        Debug.LogErrorFormat("Can't find any map mark for layer {0}", _defaultSpawnPointLayer);
        // When no mark matches, logs an error and falls back to the first mark.
        return allSpawnPoints[0];
    }

    private bool IsOnLayer(int gameLayerIndex, int objectLayerMask)
    {
        // True when bit gameLayerIndex is set in the mask: index 2 with mask 5 (binary 101) gives
        // 101 | 100 = 101, which is equal, so true; with mask 1 the OR yields 5, not 1, so false.
        return objectLayerMask == (objectLayerMask | (1 << gameLayerIndex));
    }

    public void WindowClose()
    {
        gameObject.SetActive(false);
    }
}
