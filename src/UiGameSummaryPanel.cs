/*
 * Drives the end-of-game summary panel. Init resets the notes canvas group and shows the buttons
 * for a win or a loss. It sizes the two label holders, then rebuilds one UiGameSummaryLabel per
 * GameSummaryLabelType value: the first eight go into the scavenge holder and the rest into the
 * castle holder. The credits button fades the notes panel out and then plays the credits, whose
 * end action returns to the menu scene. The header texts are translated once, in Start.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class UiGameSummaryPanel : MonoBehaviour
{
    public CanvasGroup SummaryNotesPanelCanvasGroup;

    public GameObject LoadGameButtonGO;

    public GameObject BackToMenuLoseButtonGO;
    public GameObject BackToMenuWinButtonGO;
    public GameObject CreditsButtonGO;

    public RectTransform RightPanel;
    public RectTransform ScavengeLabelsHolder;
    public RectTransform CastleLabelsHolder;

    public TextMeshProUGUI ScavengeCompletionText;
    public TextMeshProUGUI ThisGameScavengeCompletionText;
    public TextMeshProUGUI AllGameHighestScavengeCompletionText;

    public TextMeshProUGUI CastleStatisticsText;
    public TextMeshProUGUI ThisGameCastleStatisticsText;
    public TextMeshProUGUI AllGameHighestCastleStatisticsText;

    /// <summary>
    /// How many of the enum values, taken in Enum.GetValues order, go into the scavenge holder;
    /// every later value goes into the castle holder.
    /// </summary>
    private int _scavengeLabelsCount = 8;

    public UiGameSummaryLabel UiGameSummaryLabelPrefab;


    private List<UiGameSummaryLabel> _uiLabels = new List<UiGameSummaryLabel>();

    public UiCredits UiCreditsPrefab;
    /// <summary>
    /// Resolved lazily and cached in uiCredits_. It looks for any UiCredits already in the scene
    /// first and only instantiates the prefab under RightPanel if none is found. Unity's null check
    /// also makes a destroyed instance get resolved again.
    /// </summary>
    private UiCredits _uiCredits
    {
        get {
            if (uiCredits_ == null)
            {
                uiCredits_ = FindObjectOfType<UiCredits>();
                if (uiCredits_ == null)
                {
                    uiCredits_ = Instantiate(UiCreditsPrefab, RightPanel);
                }
            }
            return uiCredits_;
        }
    }
    private UiCredits uiCredits_;

    private void Start()
    {
        ScavengeCompletionText.text = LanguageManager.Translate("GuiGameCompletionScavengeHeader");
        ThisGameScavengeCompletionText.text = LanguageManager.Translate("GuiGameCompletionThisGameHeader");
        AllGameHighestScavengeCompletionText.text = LanguageManager.Translate("GuiGameCompletionAllGamesHeader");

        CastleStatisticsText.text = LanguageManager.Translate("GuiGameCompletionCastleHeader");
        ThisGameCastleStatisticsText.text = LanguageManager.Translate("GuiGameCompletionThisGameHeader");
        AllGameHighestCastleStatisticsText.text = LanguageManager.Translate("GuiGameCompletionAllGamesHeader");
    }

    public void LoadGameClick()
    {
        StaticTagFinder.UiLoadGameWindow.Open();
    }

    public void BackToMenuClick()
    {
        StaticTagFinder.LoadingScreen.ShowLoadingScreen(
            delegate { SceneManager.LoadScene("MenuStart"); });
    }

    public void CreditsClick()
    {
        // Interaction is switched off before the one-second fade so buttons cannot be clicked
        // while the panel fades out.
        SummaryNotesPanelCanvasGroup.interactable = false;
        SummaryNotesPanelCanvasGroup.blocksRaycasts = false;

        // Fades to alpha 0 over one second on unscaled time, then starts the credits.
        SummaryNotesPanelCanvasGroup.LeanAlpha(0, 1)
            .setIgnoreTimeScale(true)
            .setEaseInQuad()
            .setOnComplete(InitAndAnimateCredits);
    }

    private void InitAndAnimateCredits()
    {
        Action endAction = BackToMenuClick;
        // When the credits end they call BackToMenuClick, which loads MenuStart behind the loading
        // screen.
        _uiCredits.AnimateCredits(endAction, false);
        
    }

    /// <summary>
    /// Undoes the changes CreditsClick makes, so the panel is usable again if Init runs after a
    /// credits fade.
    /// </summary>
    private void ResetSummaryNotesPanelCanvasGroup()
    {
        SummaryNotesPanelCanvasGroup.alpha = 1;
        SummaryNotesPanelCanvasGroup.interactable = true;
        SummaryNotesPanelCanvasGroup.blocksRaycasts = true;
        SummaryNotesPanelCanvasGroup.ignoreParentGroups = false;
    }

    public void Init(bool isWon)
    {
        ResetSummaryNotesPanelCanvasGroup();

        // A loss shows the load and lose-menu buttons; a win shows the win-menu and credits
        // buttons.
        LoadGameButtonGO.SetActive( !isWon );
        BackToMenuLoseButtonGO.SetActive( !isWon );
        BackToMenuWinButtonGO.SetActive( isWon );
        CreditsButtonGO.SetActive( isWon );

        gameObject.SetActive(true);

        var labelTypesAll = (GameSummaryLabelType[])Enum.GetValues(typeof(GameSummaryLabelType));

        // The prefab's height serves as each label's height. With 10 label types and a height of
        // 40, the scavenge holder gets 8 × 40 = 320 and the castle holder 2 × 40 = 80.
        float labelHeight = ((RectTransform)UiGameSummaryLabelPrefab.transform).GetHeight();

        float scavengeLabelsHolderHeight = _scavengeLabelsCount * labelHeight;
        float castleLabelsHolderHeight = (labelTypesAll.Length - _scavengeLabelsCount) * labelHeight;

        ScavengeLabelsHolder.SetHeight( scavengeLabelsHolderHeight );
        CastleLabelsHolder.SetHeight( castleLabelsHolderHeight );

        // Labels from an earlier call are destroyed first, so calling Init again does not add a
        // second set.
        foreach (var oldLabel in _uiLabels)
        {
            // Labels already destroyed elsewhere compare equal to null under Unity's rules and are
            // skipped.
            if (oldLabel != null)
            {
                Destroy(oldLabel.gameObject);
            }
        }
        _uiLabels.Clear();

        // Enum.GetValues returns values sorted by their underlying number, so that order decides
        // which labels land in which holder.
        for( int index = 0; index < labelTypesAll.Length; ++index )
        {
            UiGameSummaryLabel newLabel = null;

            if (index < _scavengeLabelsCount )
            {
                newLabel = Instantiate(UiGameSummaryLabelPrefab, ScavengeLabelsHolder);
            }
            else
            {
                newLabel = Instantiate(UiGameSummaryLabelPrefab, CastleLabelsHolder);
            }

            newLabel.Init(labelTypesAll[index]);
            _uiLabels.Add(newLabel);
        }


        
    }


}
