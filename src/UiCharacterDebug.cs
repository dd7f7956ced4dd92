/*
 * Debug panel that prints the selected character's needs, morale, health and current work when the
 * UI manager's editor debug flag is on, and hides the text otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterDebug : UiBaseObject
{
    public Text CharacterStatsText;

    List<Character> _characters = new List<Character>();

    void Start()
    {
    }

    private void OnDestroy()
    {
    }

    void OnUnitSelected(Character character)
    {
        // Each character is subscribed to its state-change event only once, so selecting it again
        // does not stack a second handler.
        if (!_characters.Contains(character))
        {
            _characters.Add(character);
            character.OnCharacterStateChange += RefreshUi;
        }

        RefreshUi(character);
    }

    void RefreshUi(Character character)
    {
        // The text always shows the units manager's selected character, not the one passed in, so
        // a state change of any tracked character redraws the current selection.
        if (UiManager.Instance.ShowDebugInEditor)
        {
            Character selectedCh = StaticTagFinder.UnitsManager.SelectedCharacter;
            CharacterStatistics stats = selectedCh.Statistics;
            CharacterStatsText.text = string.Format("Name: {0}\n Hunger: {1}\n Thirst: {2}\n Fatigue: {3}\n Damage: {4}\n Morale: {5}\n LongTermMorale: {6}\n Health: {7}\n Work: {8}\n Target: {9}",
                selectedCh.NameTag, stats.Hunger, stats.Thirst, stats.Fatigue, stats.HitPoints, stats.Morale, stats.LongTermMorale, stats.Health, selectedCh.Action.WorkType, selectedCh.Action.TargetInteractive);
        }
        else
        {
            CharacterStatsText.gameObject.SetActive(false);
        }
    }
}
