/*
 * Shows the scouting summary in the night-choices window. Refresh hides it when scouting is
 * disabled; otherwise it places it for the trebuchet state, shows the improved marker when scouts
 * are selected, and compares the current scouting level with that level plus one per selected
 * scout. The enemy counter runs up to the larger of LevelToSeeDayOfAttack and
 * LevelToSeeStrengthOfAttack, and the trebuchet counter runs from there up to
 * LevelToSeeTrebuchetHints2. The main tooltip joins a rich-text header with text chosen by which
 * thresholds the change crosses.
 */
using System.Text;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
public class UiScouting : MonoBehaviour
{
    public Color ImprovedTextColor;
    public Color DefaultTextColor;
    public TextMeshProUGUI ScoutingLevelText;
    public TextMeshProUGUI TrebuchetScoutingLevelText;
    public UiTextTooltip ScoutingTooltip;
    public UiTextTooltip TrebuchetScoutingTooltip;
    public UiTextTooltip EnemyScoutingTooltip;
    public Image ImprovedScoutingImage;
    public Image TrebuchetScoutingImage;
    /// <summary>
    /// Anchored x positions used with and without the trebuchet unlocked.
    /// </summary>
    private float _trebuchetUnlockedPosX = 128f;
    private float _trebuchedNotUnlockedPosX = 72f;
    /// <summary>
    /// Relative TextMeshPro size offset for the tooltip header.
    /// </summary>
    private string _headerSizeChange = "+2";

    private RectTransform _rect
    {
        get
        {
            return (RectTransform)transform;
        }
    }
    private UiWindowNightChoices _controller
    {
        get
        {
            return StaticTagFinder.WindowsManager.UiWindowNightChoices;
        }
    }

    private BastionInitData _bastionInitData
    {
        get
        {
            return StaticTagFinder.BastionManager.InitData;
        }
    }

    public void Refresh()
    {
        // When scouting is disabled, the whole widget is hidden and every update is skipped.
        if (!NightChoicesManager.EnabledScouting)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        SetTrebuchetScoutingVisibility();

        int selectedScouts = _controller.GetSelectedNightJobsCount(NightJob.Scout);
        SetImprovedScoutingState(selectedScouts > 0);

        int scoutingLevel = StaticTagFinder.BastionManager.CurrentData.GetScoutingLevelIncludingNextAttackInfo();
        // Each selected scout adds one level, so a current level of 3 with 2 scouts gives 5.
        int scoutingLevelAfterChange = scoutingLevel + selectedScouts;


        // When the trebuchet counter rises, its tooltip adds a line about the increase after the
        // description of the current level.
        bool trebuchetScoutingChange = SetTrebuchetScoutingText(scoutingLevel, scoutingLevelAfterChange);
        if (trebuchetScoutingChange)
        {
            string tooltipText = string.Format("{0}\n{1}", LanguageManager.Translate(GetTooltipTagForTrebuchetScouting(scoutingLevel)), LanguageManager.Translate("TooltipScoutingLevelIncreaseToTrebuchetTargetAny"));
            TrebuchetScoutingTooltip.SetTranslatedTooltip(tooltipText);
        }
        else
        {
            TrebuchetScoutingTooltip.SetTranslatedTooltip(LanguageManager.Translate(GetTooltipTagForTrebuchetScouting(scoutingLevel)));
        }

        bool enemyScoutingChange = SetEnemyScoutingText(scoutingLevel, scoutingLevelAfterChange);
        if (enemyScoutingChange)
        {
            // Example: a day level of 2 and a strength level of 4 give a minimum of 2 and a
            // maximum of 4, whichever field holds which.
            int minBaseScoutingForEnemies = Mathf.Min(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);
            int maxBaseScoutingForEnemies = Mathf.Max(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);
            string baseEnemyScoutingChangeTooltip = LanguageManager.Translate("TooltipScoutingLevelIncreaseBase");
            string enemyScoutingIncreaseTooltip = GetEnemyScoutingIncreaseText(scoutingLevel, scoutingLevelAfterChange, minBaseScoutingForEnemies, maxBaseScoutingForEnemies);
            string tooltipText = string.Format("{0}\n{1} {2}", LanguageManager.Translate(GetTooltipTagForEnemyScouting(scoutingLevel)), baseEnemyScoutingChangeTooltip, enemyScoutingIncreaseTooltip);
            EnemyScoutingTooltip.SetTranslatedTooltip(tooltipText);
        }
        else
        {
            EnemyScoutingTooltip.SetTranslatedTooltip(LanguageManager.Translate(GetTooltipTagForEnemyScouting(scoutingLevel)));
        }

        // The main tooltip is set on every visible refresh, whether or not a counter changed.
        ScoutingTooltip.SetTranslatedTooltip(GetMainTooltip(scoutingLevel, scoutingLevelAfterChange));
        
    }

    private void SetTrebuchetScoutingVisibility()
    {
        float posX = StaticTagFinder.BastionManager.TrebuchetUnlocked ? _trebuchetUnlockedPosX : _trebuchedNotUnlockedPosX;
        _rect.anchoredPosition = new Vector2(posX, _rect.anchoredPosition.y);
        // The trebuchet counter image is shown only while the trebuchet is unlocked.
        TrebuchetScoutingImage.gameObject.SetActive(StaticTagFinder.BastionManager.TrebuchetUnlocked);
    }

    private bool SetEnemyScoutingText(int currentScouting, int scoutingAfterChange)
    {
        // The counter shows the after-change level clamped to 0 through the base maximum, and uses
        // the improved colour only when the level rises from below that maximum. With a base
        // maximum of 4, a current level of 3 and two scouts, it shows 4 in the improved colour.
        int maxBaseScoutingForEnemies = Mathf.Max(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);
        bool result = false;

        // Returning true tells Refresh to add the increase explanation to the enemy tooltip.
        if (scoutingAfterChange > currentScouting && currentScouting < maxBaseScoutingForEnemies)
        {
            ScoutingLevelText.color = ImprovedTextColor;
            result = true;
        }
        else
        {
            ScoutingLevelText.color = DefaultTextColor;
        }

        ScoutingLevelText.text = Mathf.Clamp(scoutingAfterChange, 0, maxBaseScoutingForEnemies).ToString();

        return result;
    }
    private bool SetTrebuchetScoutingText(int currentScouting, int scoutingAfterChange)
    {
        // With the trebuchet locked, its text and colour stay untouched and Refresh adds no
        // increase line.
        if (!StaticTagFinder.BastionManager.TrebuchetUnlocked)
        {
            return false;
        }
        int maxBaseScoutingForEnemies = Mathf.Max(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);
        bool result = false;
        if (scoutingAfterChange > currentScouting && currentScouting < _bastionInitData.LevelToSeeTrebuchetHints2 && scoutingAfterChange > maxBaseScoutingForEnemies)
        {
            TrebuchetScoutingLevelText.color = ImprovedTextColor;
            result = true;
        }
        else
        {
            TrebuchetScoutingLevelText.color = DefaultTextColor;
        }

        // Only levels above the enemy maximum are counted. With a base maximum of 4, Hints2 at 7
        // and an after-change level of 6, it shows 2; at 9 it is clamped to 3.
        TrebuchetScoutingLevelText.text = Mathf.Clamp(scoutingAfterChange - maxBaseScoutingForEnemies, 0, (_bastionInitData.LevelToSeeTrebuchetHints2 - maxBaseScoutingForEnemies)).ToString();

        return result;
    }

    private void SetImprovedScoutingState(bool state)
    {
        ImprovedScoutingImage.gameObject.SetActive(state);
    }

    private string GetTooltipTagForTrebuchetScouting(int scoutingLevel)
    {
        int trebuchetLevelMinHint = _bastionInitData.LevelToSeeTrebuchetHints1;
        int trebuchetLevelMaxHint = _bastionInitData.LevelToSeeTrebuchetHints2;

        // A level below Hints1 gives the zero tag, one at or above Hints2 gives the high tag, and
        // one between them gives the low tag.
        if (scoutingLevel < trebuchetLevelMinHint)
        {
            return "TooltipScoutingCurrentLevelTrebuchetTargetZero";
        }
        if (scoutingLevel >= trebuchetLevelMaxHint)
        {
            return "TooltipScoutingCurrentLevelTrebuchetTargetHigh";
        }

        return "TooltipScoutingCurrentLevelTrebuchetTargetLow";

    }

    private string GetTooltipTagForEnemyScouting(int scoutingLevel)
    {
        int minBaseScoutingForEnemies = Mathf.Min(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);
        int maxBaseScoutingForEnemies = Mathf.Max(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);


        // With a minimum of 2 and a maximum of 4, level 1 gives None, level 3 gives AttackSize,
        // and level 4 or more gives AttackDate.
        if (scoutingLevel < minBaseScoutingForEnemies)
        {
            return "TooltipScoutingCurrentLevelNone";
        }
        if (scoutingLevel >= maxBaseScoutingForEnemies)
        {
            return "TooltipScoutingCurrentLevelAttackDate";
        }

        return "TooltipScoutingCurrentLevelAttackSize";
    }

    private string GetMainTooltip(int currentScouting, int scoutingAfterChange)
    {
        StringBuilder sb = new StringBuilder();
        // The header wraps the translated title in font, relative size and colour rich-text tags.
        string tooltipHeader = string.Format("<font=\"{0}\"><size={1}><color=#{2}>{3}</color></size></font>", "SakkalMajalla", _headerSizeChange, "BEAD90FF", LanguageManager.Translate("TooltipScouting"));
        sb.Append(tooltipHeader);

        // At the maximum level, only the no-increase line follows the header.
        if (currentScouting == _bastionInitData.GetMaxScouting())
        {
            sb.AppendLine(System.Environment.NewLine + LanguageManager.Translate("TooltipScoutingLevelNoIncrease"));
            return sb.ToString();
        }
        else
        {
            sb.AppendLine(System.Environment.NewLine + LanguageManager.Translate(GetLevelIncreaseCombinedTooltip(currentScouting, scoutingAfterChange)));
        }

        return sb.ToString();
    }

    private string GetTooltipPartForCurrentScouting(int currentScouting)
    {
        int trebuchetLevelMinHint = _bastionInitData.LevelToSeeTrebuchetHints1;

        // Below Hints1 the current level is described by its enemy tag, and otherwise by its
        // trebuchet tag.
        if (currentScouting < trebuchetLevelMinHint)
        {
            return LanguageManager.Translate(GetTooltipTagForEnemyScouting(currentScouting));
        }
        if (currentScouting >= trebuchetLevelMinHint)
        {
            return LanguageManager.Translate(GetTooltipTagForTrebuchetScouting(currentScouting));
        }

        return string.Empty;
    }

    private string GetLevelIncreaseCombinedTooltip(int currentScouting, int scoutingAfterChange)
    {
        // GetMainTooltip returns before calling this when the level already equals the maximum.
        int maxScouting = _bastionInitData.GetMaxScouting();
        int trebuchetLevelMinHint = _bastionInitData.LevelToSeeTrebuchetHints1;

        int minBaseScoutingForEnemies = Mathf.Min(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);
        int maxBaseScoutingForEnemies = Mathf.Max(_bastionInitData.LevelToSeeDayOfAttack, _bastionInitData.LevelToSeeStrengthOfAttack);

        // With no scouts selected, the text describes the current level and prompts the player to
        // send scouts.
        if (currentScouting == scoutingAfterChange && currentScouting < maxScouting)
        {
            if(currentScouting < maxScouting)
            {
                return string.Format("{0}\n{1}", GetTooltipPartForCurrentScouting(currentScouting), LanguageManager.Translate("TooltipScoutingSend"));
            }
            else
            {
                return string.Format("{0}\n{1}", GetTooltipPartForCurrentScouting(currentScouting), LanguageManager.Translate("TooltipScoutingLevelNoIncrease"));
            }

        }

        StringBuilder sb = new StringBuilder();
        sb.Append(GetTooltipPartForCurrentScouting(currentScouting));
        sb.Append(string.Format("\n{0} ", LanguageManager.Translate("TooltipScoutingLevelIncreaseBase")));
        // The branches are tried in order by where the change starts and ends relative to the base
        // minimum, the base maximum and Hints1. A combination that matches none logs an error and
        // leaves nothing after the base text.
        if (currentScouting < minBaseScoutingForEnemies && scoutingAfterChange >= trebuchetLevelMinHint)
        {
            sb.Append(LanguageManager.Translate("TooltipScoutingLevelIncreaseToAll"));
        }
        else if (currentScouting == minBaseScoutingForEnemies && scoutingAfterChange >= trebuchetLevelMinHint)
        {
            sb.Append(LanguageManager.Translate("TooltipScoutingLevelIncreaseToDateAndTrebuchetTarget"));
        }
        else if (currentScouting >= maxBaseScoutingForEnemies && currentScouting <= trebuchetLevelMinHint && scoutingAfterChange >= trebuchetLevelMinHint)
        {
            sb.Append(LanguageManager.Translate("TooltipScoutingLevelIncreaseToTrebuchetTarget"));
        }
        else if(scoutingAfterChange < trebuchetLevelMinHint && scoutingAfterChange > currentScouting)
        {
            sb.Append(GetEnemyScoutingIncreaseText(currentScouting, scoutingAfterChange, minBaseScoutingForEnemies, maxBaseScoutingForEnemies)); 
        }
        else
        {
            Debug.LogError("Something went wrong with setting scouting tooltip.");
        }

        return sb.ToString();
    }


    private string GetEnemyScoutingIncreaseText(int currentScouting, int scoutingAfterChange, int minBase, int maxBase)
    {
        // With a minimum of 2 and a maximum of 4, going from 1 to 3 gives ToDate and from 1 to 5
        // gives ToSizeAndDate, while 2 to 3 does not cross the minimum and gives ToSize.
        if (scoutingAfterChange >= minBase && currentScouting < minBase)
        {
            if (scoutingAfterChange < maxBase)
            {
                return LanguageManager.Translate("TooltipScoutingLevelIncreaseToDate");
            }
            else
            {
                return LanguageManager.Translate("TooltipScoutingLevelIncreaseToSizeAndDate");

            }
        }

        return LanguageManager.Translate("TooltipScoutingLevelIncreaseToSize");
    }
}
