/*
 * A panel with one toggle button per alert level of the first selected enemy's data. Init stores
 * the selection and builds the buttons. Each button click calls RefreshButtons, which destroys and
 * rebuilds every button and then tells the properties panel the first selected speaker's data
 * changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiEnemyAlertLevel : MonoBehaviour
{
    public Transform AlertLevelButtonsHolder;
    public UiEnemyAlertLevelButton UiButtonPrefab;

    private EnemyBaseData _enemyBaseData;
    private List<EnemyObjectSpeaker> _selectedEnemies;
    private List<UiEnemyAlertLevelButton> _uiButtons = new List<UiEnemyAlertLevelButton>();

    public void Init(List<EnemyObjectSpeaker> selectedSpeakers)
    {
        _selectedEnemies = selectedSpeakers;
        // Only the first speaker's data is shown and edited; an empty list throws
        // ArgumentOutOfRangeException here.
        _enemyBaseData = selectedSpeakers[0].EnemyBaseData;

        InitButtons();
    }

    public void RefreshButtons()
    {
        InitButtons();
        EditorSTF.PropertiesPanelController.OnSpeakerDataChangedForRefreshingLabel(_selectedEnemies[0]);
    }

    private void InitButtons()
    {
        ClearButtons();

        // One button per array entry, so each button's index stays within AlertLevels.
        for(int i = 0; i < _enemyBaseData.AlertLevels.Length; i++)
        {
            UiEnemyAlertLevelButton instance = Instantiate(UiButtonPrefab, AlertLevelButtonsHolder);
            instance.Init(i, _enemyBaseData, this);
            _uiButtons.Add(instance);
        }
    }

    private void ClearButtons()
    {
        for(int i = 0; i < _uiButtons.Count; i++)
        {
            Destroy(_uiButtons[i].gameObject);
        }

        _uiButtons.Clear();
    }

    public void SelectInputField()
    {
        // Sets the static hotkey flag while an input field here is focused; DeselectInputField
        // clears it.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
