/*
 * Shows a context menu of buttons for adding a requirement or a consequence to a text-event node.
 * Each list has one button per enum value, except a skipped first value and one excluded type.
 * Init picks which holder to fill and show. The buttons are created once per list; on every Init
 * they are re-parented and re-wired so a click calls AddConsequence or AddRequirement on the
 * UiNodeEdit passed in. Labels come from the enum names, and tooltips come from two switch tables
 * that return an empty string for types without a description. The first consequence menu is
 * positioned by a coroutine one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UiAddNodeConsequenceContextMenu : UiContextMenu
{
    /// <summary>
    /// Parents for the two button sets; Init keeps only one of them active.
    /// </summary>
    public RectTransform ConsequenceButtonsHolder;
    public RectTransform RequimentButtonsHolder;

    public Button ButtonPrefab;

    private UiNodeEdit _controller;
    private UiNodeItem _currentNode;

    private RectTransform requirementRectTransform_;
    /// <summary>
    /// Fetches the requirement holder's RectTransform on first use and caches it; the consequence
    /// property below does the same.
    /// </summary>
    private RectTransform _requirementRect
    {
        get
        {
            if (requirementRectTransform_ == null)
            {
                requirementRectTransform_ = RequimentButtonsHolder.transform as RectTransform;
            }
            return requirementRectTransform_;
        }
    }

    private RectTransform consequenceRectTransform_;
    private RectTransform _consequencesRect
    {
        get
        {
            if (consequenceRectTransform_ == null)
            {
                consequenceRectTransform_ = ConsequenceButtonsHolder.transform as RectTransform;
            }
            return consequenceRectTransform_;
        }
    }

    /// <summary>
    /// Parallel lists: _consequenceButtons[i] adds _consequenceButtonTypes[i], and likewise for the
    /// requirement pair. They are filled together and never cleared, so their indices stay aligned.
    /// </summary>
    private List<Button> _consequenceButtons = new List<Button>();
    private List<Button> _requirmentButtons = new List<Button>();

    private List<NodeConsequenceType> _consequenceButtonTypes = new List<NodeConsequenceType>();
    private List<NodeRequirementType> _requirementButtonTypes = new List<NodeRequirementType>();

    public void Init(UiNodeEdit controller, UiNodeItem uiNode, bool isRequirement = false)
    {
        // Moved to the last sibling so it draws above the other children of its parent.
        transform.SetAsLastSibling();
        _currentNode = uiNode;
        _controller = controller;

        // Cancels a first-time positioning coroutine still waiting from an earlier Init.
        // _firstTimeRunned stays true in that case, so the next consequence Init starts the
        // coroutine again.
        StopAllCoroutines();

        if (isRequirement)
        {
            InitRequirementButtons();
            
            // The requirement menu is offset 15 units left of its anchor, set directly each time
            // it opens.
            _requirementRect.anchoredPosition = new Vector2(-15.0f, 0.0f);
        }
        else
        {
            InitConsequenceButtons();
            // The tooltip manager places the consequence holder first; on the first run the
            // coroutine below then sets its anchors and position.
            StaticTagFinder.TooltipManager.PositionTooltip(ConsequenceButtonsHolder, null);

            if (_firstTimeRunned)
            {
                // On the first run the holders are shown here and the method returns before the
                // shared activation below. StartCoroutine needs the object to be active, so the
                // object is activated before the coroutine starts.
                ConsequenceButtonsHolder.gameObject.SetActive(!isRequirement);
                RequimentButtonsHolder.gameObject.SetActive(isRequirement);
                gameObject.SetActive(true);

                StartCoroutine(DoHaxForFirstConsequenceInit());

                return;
            }
        }

        // Shows only the holder for the requested list.
        ConsequenceButtonsHolder.gameObject.SetActive(!isRequirement);
        RequimentButtonsHolder.gameObject.SetActive(isRequirement);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// True until the first consequence positioning coroutine completes.
    /// </summary>
    private bool _firstTimeRunned = true;

    IEnumerator DoHaxForFirstConsequenceInit()
    {
        // Waits until the end of the frame in which the menu was activated before changing pivot
        // and anchors.
        yield return new WaitForEndOfFrame();

        // SetPivotAndAnchors is given (1,0), the bottom-right corner in normalized rect
        // coordinates. The anchored position then puts the holder 15 units left of and 15 units
        // above that point.
        RectTransformExtensionMethods.SetPivotAndAnchors(_consequencesRect, new Vector2(1f, 0f));
        _consequencesRect.anchoredPosition = new Vector2(-15.0f, 15.0f);

        // Cleared only after positioning, so a cancelled run is repeated on the next Init.
        _firstTimeRunned = false;
    }

    #region Prepare buttons

    private void InitConsequenceButtons()
    {
        // Enum.GetValues returns values sorted by their underlying value, and the loop starting at
        // 1 leaves out the lowest one.
        NodeConsequenceType[] all = (NodeConsequenceType[]) System.Enum.GetValues(typeof(NodeConsequenceType));

        // Buttons are built only on the first call; later calls reuse them.
        if (_consequenceButtons.Count == 0)
        {
            for (int i = 1; i < all.Length; i++)
            {
                NodeConsequenceType type = all[i];
                // This type gets no button, so it has no entry in the parallel lists either.
                if (type == NodeConsequenceType.UnlockNGPlusCharacter)
                {
                    continue;
                }

                Button button = Instantiate(ButtonPrefab, ConsequenceButtonsHolder);
                button.GetComponentInChildren<TextMeshProUGUI>(true).text = type.ToString().ToProperCase();

                _consequenceButtons.Add(button);
                _consequenceButtonTypes.Add(type);

                string tooltipDescription = GetTooltipForConsequence(type);
                // Types whose switch case returns an empty string get no tooltip.
                if (!string.IsNullOrEmpty(tooltipDescription))
                {
                    button.gameObject.AddOrSetTextTooltip(tooltipDescription, false);
                }
            }
        }

        // Every Init puts each button back under the consequence holder, whatever its parent was
        // before.
        for (int i = 0; i < _consequenceButtons.Count; i++)
        {
            _consequenceButtons[i].transform.SetParent(ConsequenceButtonsHolder);
        }

        for (int i = 0; i < _consequenceButtons.Count; i++)
        {
            var btn = _consequenceButtons[i];
            // Old listeners are removed first so reopening the menu doesn't stack click handlers.
            btn.onClick.RemoveAllListeners();

            // Copied to a local declared inside the loop so each lambda captures its own type. The
            // lambda reads _controller when clicked, which is the controller from the latest Init.
            NodeConsequenceType type = _consequenceButtonTypes[i];
            btn.onClick.AddListener(() => {
                _controller.AddConsequence(type);
            });
        }
    }

    private void InitRequirementButtons()
    {
        // Same build-once pattern as the consequence buttons, with Layer skipped instead.
        NodeRequirementType[] all = (NodeRequirementType[])System.Enum.GetValues(typeof(NodeRequirementType));

        if (_requirmentButtons.Count == 0)
        {
            for (int i = 1; i < all.Length; i++)
            {
                NodeRequirementType type = all[i];
                if (type == NodeRequirementType.Layer)
                {
                    continue;
                }
                Button button = Instantiate(ButtonPrefab, RequimentButtonsHolder);
                button.GetComponentInChildren<TextMeshProUGUI>(true).text = type.ToString().ToProperCase();

                _requirmentButtons.Add(button);
                _requirementButtonTypes.Add(type);

                string tooltipDescription = GetTooltipForRequirement(type);
                if (!string.IsNullOrEmpty(tooltipDescription))
                {
                    button.gameObject.AddOrSetTextTooltip(tooltipDescription, false);
                }
            }
        }

        for (int i = 0; i < _requirmentButtons.Count; i++)
        {
            // Each Init puts the requirement buttons back under their holder.
            _requirmentButtons[i].transform.SetParent(RequimentButtonsHolder);
        }

        for (int i = 0; i < _requirmentButtons.Count; i++)
        {
            var btn = _requirmentButtons[i];
            // Rewired to the latest controller on each Init, each lambda capturing its own
            // requirement type.
            btn.onClick.RemoveAllListeners();

            NodeRequirementType type = _requirementButtonTypes[i];
            btn.onClick.AddListener(() => {
                _controller.AddRequirement(type);
            });
        }
    }

    /// <summary>
    /// Maps a requirement type to its tooltip text. Unlisted types fall to the default and get an
    /// empty string, which the builder treats as no tooltip.
    /// </summary>
    private string GetTooltipForRequirement(NodeRequirementType nodeRequirementType)
    {
        switch (nodeRequirementType)
        {
            case NodeRequirementType.ItemOwned:
                return "Check items in selected place";
            case NodeRequirementType.BuildingBuilt:
                return "Check if player built exact building";
            case NodeRequirementType.BuildingDamage:
                return "Check if building is damaged";
            case NodeRequirementType.MeleeWeapon:
                return "Check if character got weapon";
            case NodeRequirementType.BowAndArrows:
                return "Check if character got bow and arrows";
            case NodeRequirementType.CharacterType:
                return "Check character type";
            case NodeRequirementType.SpecialCharacter:
                return "Check if selected character is participating the text event";
            case NodeRequirementType.PileCollected:
                return "Check if selected pile has been collected";
            case NodeRequirementType.CharacterStatus:
                return "Check status of the characters";
            case NodeRequirementType.CharacterDeath:
                return "Check if character have died during the game";
            case NodeRequirementType.TextEvent:
                return "Check if player have attended another text event or it’s exact node";
            case NodeRequirementType.TaskCompleted:
                return "Check if player have completed selected task";
            case NodeRequirementType.TaskActive:
                return "Check if player is during the selected task";
            case NodeRequirementType.DayOfGameplay:
                return "Check day of the gameplay";
            case NodeRequirementType.PlayableCharactersMaxCapReached:
                return "Check if still got place in the castle for the new character";
            case NodeRequirementType.CharacterInTheCurrentPlayerRooster:
                return "Check if selected character is part of the crew";
            case NodeRequirementType.BattleFinished:
                return "Check if selected battle has happened";
            case NodeRequirementType.Layer:
                return "Don’t use that – only for developers use";
            case NodeRequirementType.BastionStrength:
                return "Check how player is doing with Bastion";
            case NodeRequirementType.BastionSoldiers:
                return "Check how many healthy/ wounded/ sick/ dead/ total soldiers are in bastion";
            case NodeRequirementType.BastionFortifications:
                return "Check how player is doing with Bastion walls";
            case NodeRequirementType.BastionArmament:
                return "Check how player is doing with Bastion equipment";
            case NodeRequirementType.BastionApprovisation:
                return "Check how player is doing with Bastion food and water";
            case NodeRequirementType.BastionMorale:
                return "Check how player is doing with Bastion morale";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same mapping for consequence types; the text is attached with AddOrSetTextTooltip only when
    /// it is non-empty.
    /// </summary>
    private string GetTooltipForConsequence(NodeConsequenceType nodeConsequenceType)
    {
        switch (nodeConsequenceType)
        {
            case NodeConsequenceType.AddItems:
                return "Give selected items to character";
            case NodeConsequenceType.ModifyStatistics:
                return "Change statistics of selected character";
            case NodeConsequenceType.AddTimeDelay:
                return "Spend time – takes time from current phase (night or day)";
            case NodeConsequenceType.RemoveItems:
                return "Take items from selected place";
            case NodeConsequenceType.AddTraderStack:
                return "Add items to trader’s offer";
            case NodeConsequenceType.EndCurrentPhase:
                return "End day or night";
            case NodeConsequenceType.ChangeNightActionsStatus:
                return "Lock / unlock sleeping on ground or scouting";
            case NodeConsequenceType.ChangeBastionStatus:
                return "Lock / unlock Bastion and it’s aspects";
            case NodeConsequenceType.BastionSoldiersCount:
                return "Add or remove Bastion soldiers with selected state";
            case NodeConsequenceType.MoveToDestination:
                return "Move to the point – select by name set on the scene";
            case NodeConsequenceType.MoveItemsToBastion:
                return "Move items right to the Bastion";
            case NodeConsequenceType.ChangeReconnaissanceLevel:
                return "Do some scouting for player";
            case NodeConsequenceType.ChangeAlertLevel:
                return "Change Enemy patrol Alarm level";
            case NodeConsequenceType.UnlockNGPlusCharacter:
                return "Make selected character available in New Game Plus";
            case NodeConsequenceType.ChangeBastionMorale:
                return "Cheer up or demotivate Bastion defenders";
            case NodeConsequenceType.AddGameSummaryNote:
                return "Add event to end game roaster";
            case NodeConsequenceType.BlockCurrentPhaseEnding:
                // The escaped quotes keep the consequence name quoted inside the tooltip text.
                return "Block ending day or night – it will end only when another text event will have consequence \"End current phase\"";
            default:
                return string.Empty;
        }
    }

    #endregion Prepare buttons
}
