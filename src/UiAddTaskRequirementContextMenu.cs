using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiAddTaskRequirementContextMenu : UiContextMenu
{
    public RectTransform RequimentButtonsHolder;
    public Button ButtonPrefab;
    private UiTaskListEditor _controller;
    private UiNodeTriggerEditorWindow _triggerManager;
    /// <summary>
    /// Shared by both modes. Position i holds the button for the enum value at position i + 1,
    /// because the first value gets no button.
    /// </summary>
    private readonly List<Button> _requirmentButtons = new List<Button>();
    private List<TriggerElement> _triggerElements;
    private TodoElement _currentTodoElement;
    private bool _isActivationRequirement;

    /// <summary>
    /// Opens the menu for the trigger editor window, whose AddRequirement receives each clicked
    /// type.
    /// </summary>
    public void Init(UiNodeTriggerEditorWindow triggerManager, List<TriggerElement> triggerElements)
    {
        // Moving the menu to the last sibling makes it draw above the other children of its
        // parent.
        transform.SetAsLastSibling();
        // The trigger path has no activation choice, so the flag is always set to true here; the
        // trigger click handlers never read it.
        _isActivationRequirement = true;
        _triggerManager = triggerManager;
        _triggerElements = triggerElements;
        StaticTagFinder.TooltipManager.PositionTooltip(RequimentButtonsHolder, null);

        // Stops any coroutine still running on this menu before it is shown again.
        StopAllCoroutines();
        InitRequirementButtonsForTriggerEffects();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens the menu for the task list editor. isActivation is passed to
    /// AddRequirementToCurrentTask on every click until the next Init.
    /// </summary>
    public void Init(UiTaskListEditor controller, TodoElement todoElement, bool isActivation)
    {
        transform.SetAsLastSibling();
        _isActivationRequirement = isActivation;
        StaticTagFinder.TooltipManager.PositionTooltip(RequimentButtonsHolder, null);

        _currentTodoElement = todoElement;
        _controller = controller;
        StopAllCoroutines();
        InitRequirementButtonsForTodoManager();
        gameObject.SetActive(true);
    }

    private void InitRequirementButtonsForTriggerEffects()
    {
        var requirementTypes = (TodoRequirementType[])System.Enum.GetValues(typeof(TodoRequirementType));

        // Buttons are built on the first open only, whichever mode that is, and later opens in
        // either mode reuse them.
        if (_requirmentButtons.Count == 0)
        {
            // Starts at 1, so the first enum value never gets a button: with five enum values,
            // four buttons are made.
            for (int i = 1; i < requirementTypes.Length; i++)
            {
                var type = requirementTypes[i];
                var newButton = Instantiate(ButtonPrefab, RequimentButtonsHolder);
                newButton.GetComponentInChildren<TextMeshProUGUI>().text = type.ToString().ToProperCase();
                // The rebinding loop below removes this listener again and attaches the real
                // handlers, on the first open as well as on later ones.
                newButton.onClick.AddListener(() =>
                {
                    _triggerManager.AddRequirement(type);
                });
                _requirmentButtons.Add(newButton);

                string tooltipText = GetTooltipForRequirement(type);
                // Types without a case in GetTooltipForRequirement get an empty string back and so
                // get no tooltip.
                if (!string.IsNullOrEmpty(tooltipText))
                {
                    newButton.gameObject.AddOrSetTextTooltip(tooltipText, false);
                }
            }
        }

        for (int i = 0; i < _requirmentButtons.Count; i++)
        {
            _requirmentButtons[i].transform.SetParent(RequimentButtonsHolder);
        }

        // Clears listeners left by the previous mode and binds each button to this mode's handler.
        // The i + 1 offset matches the creation loop, so button 0 adds the second enum value and
        // button 1 the third.
        for (int i = 0; i < _requirmentButtons.Count; i++)
        {
            var button = _requirmentButtons[i];
            button.onClick.RemoveAllListeners();
            var type = requirementTypes[i + 1];
            button.onClick.AddListener(() =>
            {
                _triggerManager.AddRequirement(type);
            });
        }
    }

    private void InitRequirementButtonsForTodoManager()
    {
        var requirementTypes = (TodoRequirementType[])System.Enum.GetValues(typeof(TodoRequirementType));

        if (_requirmentButtons.Count == 0)
        {
            for (int i = 1; i < requirementTypes.Length; i++)
            {
                var type = requirementTypes[i];
                var newButton = Instantiate(ButtonPrefab, RequimentButtonsHolder);
                newButton.GetComponentInChildren<TextMeshProUGUI>().text = type.ToString().ToProperCase();
                newButton.onClick.AddListener(() =>
                {
                    _controller.AddRequirementToCurrentTask(type, _isActivationRequirement);
                });
                _requirmentButtons.Add(newButton);

                string tooltipText = GetTooltipForRequirement(type);
                if (!string.IsNullOrEmpty(tooltipText))
                {
                    newButton.gameObject.AddOrSetTextTooltip(tooltipText, false);
                }
            }
        }

        for (int i = 0; i < _requirmentButtons.Count; i++)
        {
            _requirmentButtons[i].transform.SetParent(RequimentButtonsHolder);
        }

        for (int i = 0; i < _requirmentButtons.Count; i++)
        {
            var button = _requirmentButtons[i];
            button.onClick.RemoveAllListeners();
            var type = requirementTypes[i + 1];
            button.onClick.AddListener(() =>
            {
                // _isActivationRequirement is read when the button is clicked, so the value set by
                // the latest Init decides how the requirement is added.
                _controller.AddRequirementToCurrentTask(type, _isActivationRequirement);
            });
            // This second listener is registered after the add, so OnRequirementAdded runs once
            // the requirement has been added to the task.
            button.onClick.AddListener(() =>
            {
                _controller.OnRequirementAdded();
            });
        }
    }

    /// <summary>
    /// Maps a requirement type to its tooltip text. Any type not listed falls to the default and
    /// returns an empty string, which the callers treat as no tooltip.
    /// </summary>
    private string GetTooltipForRequirement(TodoRequirementType todoRequirementType)
    {
        switch (todoRequirementType)
        {
            case TodoRequirementType.TextEvents:
                return "Check if player have attended another text event or it’s exact node";
            case TodoRequirementType.ItemOwned:
                return "Check items in selected place";
            case TodoRequirementType.ItemEquipped:
                return "Check if character have item in hand";
            case TodoRequirementType.PileCollected:
                return "Check if selected pile has been collected";
            case TodoRequirementType.TasksCompleted:
                return "Check if player have completed selected task";
            case TodoRequirementType.TasksActive:
                return "Check if player is during the selected task";
            case TodoRequirementType.BuildingBuilt:
                return "Check if player built exact building";
            case TodoRequirementType.BuildingUnderConstruction:
                return "Check if selected workshop is during building";
            case TodoRequirementType.BuildingDamage:
                return "Check if building is damaged";
            case TodoRequirementType.CharacterStatus:
                return "Check status of the characters";
            case TodoRequirementType.AnimalStatus:
                return "Check status of the animals";
            case TodoRequirementType.DayOfGameplay:
                return "Check day of the gameplay";
            case TodoRequirementType.BedOwned:
                return "Check number of beds";
            case TodoRequirementType.BastionBattleTick:
                return "Check if something changed in exact part of the bastion during the battle";
            case TodoRequirementType.TrebuchetPileCreated:
                return "Check if enemy siege engine have created pile to gather in the castle";
            case TodoRequirementType.TrebuchetPilesCollected:
                return "Check if pile created by enemy siege engine have been collected";
            case TodoRequirementType.FireStarted:
                return "Check if there is workshop on fire";
            case TodoRequirementType.FireStopped:
                return "Check if player put off workshop from fire";
            case TodoRequirementType.BattleFinished:
                return "Check if selected battle has happened";
            case TodoRequirementType.PlayableCharactersMaxCapReached:
                return "Check if still got place in the castle for the new character";
            case TodoRequirementType.CharacterInTheCurrentPlayerRooster:
                return "Check if selected character is part of the crew";
            case TodoRequirementType.Layer:
                return "Don't use that – only for developers use";
            case TodoRequirementType.BastionStrength:
                return "Check how player is doing with Bastion";
            case TodoRequirementType.BastionSoldiers:
                return "Check how many healthy/ wounded/ sick/ dead/ total soldiers are in bastion";
            case TodoRequirementType.BastionFortifications:
                return "Check how player is doing with Bastion walls";
            case TodoRequirementType.BastionArmament:
                return "Check how player is doing with Bastion equipment";
            case TodoRequirementType.BastionApprovisation:
                return "Check how player is doing with Bastion food and water";
            case TodoRequirementType.BastionMorale:
                return "Check how player is doing with Bastion morale";
            default:
                return string.Empty;

        }

    }

}
