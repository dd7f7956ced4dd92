/*
 * Fills one row of the game summary for a given statistic: its translated label, this game's count
 * against a total, and the best value across games. Init runs three steps in a fixed order because
 * the highscore step compares against the count stored by the score step. Some statistics also
 * award achievements when their count reaches a target, and every count is read from the game
 * summary manager.
 */
using TMPro;
using UnityEngine;

public class UiGameSummaryLabel : MonoBehaviour
{
    public Color DefaultColor;
    public Color NewRecordColor;
    public TextMeshProUGUI LabelText;
    public TextMeshProUGUI ThisGameText;
    public TextMeshProUGUI AllGamesHighestText;

    /// <summary>
    /// Looked up on every access rather than cached.
    /// </summary>
    private GameSummaryManager _manager => StaticTagFinder.GameSummaryManager;
    private GameSummaryLabelType _labelType;
    /// <summary>
    /// Written by SetThisGameScore and read by SetHighscore. It stays 0 for a label type with no
    /// case.
    /// </summary>
    private int _currentCount;

    /// <summary>
    /// SetThisGameScore must run before SetHighscore, or the comparison would use a stale
    /// _currentCount.
    /// </summary>
    public void Init(GameSummaryLabelType labelType)
    {
        _labelType = labelType;
        SetLabelText();
        SetThisGameScore();
        SetHighscore();
    }

    private void SetLabelText()
    {
        // A label type without a case leaves LabelText as it was.
        switch (_labelType)
        {
            case GameSummaryLabelType.CollectedPiles:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionRubbles");
                break;
            case GameSummaryLabelType.CollectedTreasurePiles:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionTreasure");
                break;
            case GameSummaryLabelType.BurnedBodies:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionBodies");
                break;
            case GameSummaryLabelType.KilledIsmirs:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionKilledGuards");
                break;
            case GameSummaryLabelType.UnlockedTextEvents:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionTextEvents");
                break;
            case GameSummaryLabelType.UnlockedCharacters:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionCharactersUnlocked");
                break;
            case GameSummaryLabelType.UnlockedTraders:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionTraders");
                break;
            case GameSummaryLabelType.VisitedZones:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionZones");
                break;
            case GameSummaryLabelType.BuildingsBuilt:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionConstructions");
                break;
            case GameSummaryLabelType.BuildingsUpgraded:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionUpgrades");
                break;
            case GameSummaryLabelType.CharactersSurvived:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionCharactersSurvived");
                break;
            case GameSummaryLabelType.CharactersDied:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionCharactersDied");
                break;
            case GameSummaryLabelType.AnimalsSurvived:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionAnimals");
                break;
            case GameSummaryLabelType.FinalBastionStrength:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionFinalStrength");
                break;
            case GameSummaryLabelType.HighestBastionStrength:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionHighestStrength");
                break;
            case GameSummaryLabelType.BattlesWon:
                LabelText.text = LanguageManager.Translate("GuiGameCompletionBattlesWon");
                break;
        }
    }

    private void SetThisGameScore()
    {
        // Each case stores the achieved count and shows it as "count/total". For example, 12
        // searched piles out of 40 shows "12/40". Characters Survived and Characters Died share
        // the same playable-character total.
        switch (_labelType)
        {
            case GameSummaryLabelType.CollectedPiles:
                _currentCount = _manager.GetSearchedPilesCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllPilesCountOnCurrentLayer()}";
                break;
            case GameSummaryLabelType.CollectedTreasurePiles:
                int allTreasurePilesCount = _manager.GetAllTreasurePilesCountOnCurrentLayer();
                _currentCount = _manager.GetSearchedTreasurePilesCount();
                ThisGameText.text = $"{_currentCount}/{allTreasurePilesCount}";

                // The check is plain equality, so a layer with 0 treasure piles and 0 collected
                // also awards the achievement.
                if (allTreasurePilesCount == _currentCount)
                {
                    StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_COLLECT_ALL_TREASURES);
                }
                break;
            case GameSummaryLabelType.BurnedBodies:
                _currentCount = _manager.GetBurntBodiesCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllBodiesCountOnCurrentLayer()}";
                break;
            case GameSummaryLabelType.KilledIsmirs:
                _currentCount = _manager.GetDeadEnemiesCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllEnemiesCount()}";
                break;
            case GameSummaryLabelType.UnlockedTextEvents:
                _currentCount = _manager.GetStartedScavengeTextEventTriggersCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllScavengeTextEventTriggers()}";
                break;
            case GameSummaryLabelType.UnlockedCharacters:
                _currentCount = _manager.GetUnlockedNgPlusCharactersThisSession();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllNgPlusCharactersCount()}";
                break;
            case GameSummaryLabelType.UnlockedTraders:
                _currentCount = _manager.GetUnlockedTradersCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllTradersCount()}";
                break;
            case GameSummaryLabelType.VisitedZones:
                _currentCount = _manager.GetVisitedZonesCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllPossibleZonesCount()}";
                break;
            case GameSummaryLabelType.BuildingsBuilt:
                _currentCount = _manager.GetBuildingsBuiltCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllAvaialbleBuildingToBuildCount()}";
                break;
            case GameSummaryLabelType.BuildingsUpgraded:
                _currentCount = _manager.GetAllUpgradedBuildingsCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllPosibleUpgradesCount()}";
                break;
            case GameSummaryLabelType.CharactersSurvived:
                _currentCount = _manager.GetSurvivorsCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllCharactersSetAsPlayableCount()}";
                break;
            case GameSummaryLabelType.CharactersDied:
                _currentCount = _manager.GetDeadCharactersCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetAllCharactersSetAsPlayableCount()}";

                // Awarded whenever the dead-character count is zero, regardless of how many
                // characters were playable.
                if (_currentCount == 0)
                {
                    StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_NO_ONE_DIES);
                }
                break;
            case GameSummaryLabelType.AnimalsSurvived:
                _currentCount = _manager.GetAnimalsCount();
                ThisGameText.text = $"{_currentCount}/{_manager.GetStartAnimalsCount()}";
                break;
            case GameSummaryLabelType.FinalBastionStrength:
                _currentCount = _manager.GetEndGameStrength();
                ThisGameText.text = $"{_currentCount}/{_manager.GetMaxDefenseStrength()}";
                break;
            case GameSummaryLabelType.HighestBastionStrength:
                _currentCount = _manager.GetHighestDefenseStrengthThisSession();
                ThisGameText.text = $"{_currentCount}/{_manager.GetMaxDefenseStrength()}";
                break;
            case GameSummaryLabelType.BattlesWon:
                int allBattlesCount = _manager.GetAllBattlesCount();
                _currentCount = _manager.GetWonBattlesCount();
                ThisGameText.text = $"{_currentCount}/{allBattlesCount}";

                // Equality again includes 0 of 0 battles.
                if (allBattlesCount == _currentCount)
                {
                    StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_WIN_ALL_BATTLES);
                }
                break;
        }
    }

    private void SetHighscore()
    {
        // A missing "FirstGame" key reads as 0 and is treated as a first game, so this game's
        // count is shown as the best in the default colour.
        int firstGameInt = GlobalDataSave.GetInt("FirstGame", 0);
        bool isFirstGame =firstGameInt == 0;
        // The stored best is keyed by the enum name, for example "BattlesWon"; this method only
        // reads it and never writes.
        int highest = GlobalDataSave.GetInt(_labelType.ToString(), 0);

        if (isFirstGame)
        {
            AllGamesHighestText.text = _currentCount.ToString();
            AllGamesHighestText.color = DefaultColor;
        }
        else if (_currentCount > highest)
        {
            AllGamesHighestText.text = _currentCount.ToString();
            AllGamesHighestText.color = NewRecordColor;
        }
        else
        {
            AllGamesHighestText.text = highest.ToString();
            AllGamesHighestText.color = DefaultColor;
        }
    }
}
