/*
 * Runs one character's consumption of one item. StartEatItem marks the item in use and checks that
 * the character may act and can use it. StartInteraction then starts timed work whose type follows
 * the item's main component. FinishWork consumes the item. BreakWork releases it, returning it to
 * its source inventory unless consumption already finished. The item, its source inventory and the
 * character are held only for one eating action and cleared afterwards.
 */
using UnityEngine;

public class EatingObject : InteractiveObjectBase {
    /// <summary>
    /// Set by FinishWork before it breaks the work, so the BreakWork that follows does not move an
    /// already consumed item back.
    /// </summary>
    private bool _actionFinished;

    private Inventory _sourceInventory;
    public Item EatingItem;

    /// <summary>
    /// Left empty so eating never shows or hides interaction buttons.
    /// </summary>
    public override void SetInteractionVisibilityState(bool state) {}

    public override void BreakWork(CharacterAction characterAction)
    {
        if (EatingItem != null) {
            EatingItem.UsedByCharacter = null;
            EatingItem.IsInUse = false;

            if (!_actionFinished)
                InventoryManager.MoveItemToAnotherInventory(EatingItem, _sourceInventory);

            characterAction.TakenItemForEatingPlace = null;
        }

        characterAction.NavMeshAgent.isStopped = false;
        _interacting = false;
        _characterAction.Character.CallOnCharacterStateChanged();
        _characterAction = null;
        EatingItem = null;
    }

    /// <summary>
    /// With no source given, the item's current inventory becomes the place it returns to on a
    /// break.
    /// </summary>
    public bool StartEatItem(CharacterAction character, Item item, Inventory sourceInventory = null)
    {
        if (sourceInventory == null)
            _sourceInventory = item.InInventory;
        else
            _sourceInventory = sourceInventory;

        _actionFinished = false;
        item.UsedByCharacter = character;
        item.IsInUse = true;
        EatingItem = item;
        _interacting = false;
        _characterAction = character;
        _characterAction.TargetInteractive = this;
        _characterAction.IsInteractingWithObject = true;

        // A character busy with blocking work cannot eat unless it is scavenging; the item is
        // released again.
        if (_characterAction.ProgressBar.IsBlockingMoving && !_characterAction.ProgressBar.HasWorkEnded &&
            !_characterAction.Character.IsScavenging) {
            StaticTagFinder.AudioController.PlayCantWorkSound();
            item.UsedByCharacter = null;
            item.IsInUse = false;
            EatingItem = null;
            return false;
        }

        // A character that cannot use the item is turned away through BreakWork, which also clears
        // the item's in-use flags.
        if (!_characterAction.CanUseItem(EatingItem)) {
            Debug.Log("Character is full.");
            BreakWork();
            return false;
        }

        return StartInteraction(character);
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        Debug.Log("StartInteraction eating object");
        if (!_interacting) {
            TryStopButtonGlow();
            _characterAction = characterAction;
            _interacting = true;

            _workType = GetConsumingWorkType(EatingItem);

            _characterAction.TargetInteractive = this;
            _characterAction.WorkType = _workType;
            var chIntActType = ReturnAnimationForWorkType(_workType);

            // The work's duration is the item's use time, and its animation comes from the
            // consumption type.
            _characterAction
                .StartWork(new Work(_workType, Progress, EatingItem.GetUseTime(), 1,
                    chIntActType, false, true, false, false, true, false, CharacterEmotionActivityType.NONE, 1f,
                    InteractiveData != null && InteractiveData.EnableAcceleration));

            _characterAction.MecanimController.MobFxManager.PlayWorkSound(chIntActType);

            return true;
        }

        return false;
    }

    public override bool SendSelectedCharacterToWork()
    {
        _characterAction = StaticTagFinder.UnitsManager.SelectedCharacterAction;

        _characterAction.TargetInteractive = this;
        _characterAction.IsInteractingWithObject = true;

        // Refused while already interacting, or while blocking work is still running for a
        // character that is not scavenging.
        if (_interacting || _characterAction.ProgressBar.IsBlockingMoving &&
            !_characterAction.ProgressBar.HasWorkEnded &&
            !_characterAction.Character.IsScavenging)
            return false;

        var started = StartInteraction(_characterAction);

        if (!_characterAction.CanUseItem(EatingItem)) {
            StaticTagFinder.AudioController.PlayCantWorkSound();
            Debug.Log("Character is full.");
            BreakWork();
            return false;
        }

        return started;
    }

    /// <summary>
    /// An item with no inventory is consumed with breakEating false and skips the pile check. When
    /// it was eaten from a pile, the pile gets a chance to destroy itself.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        var breakEating = true;
        var tryingToEatFrom = EatingItem.InInventory;

        EatingItem.IsInUse = false;

        if (tryingToEatFrom == null) breakEating = false;

        _characterAction.ConsumeItem(EatingItem, breakEating);

        _actionFinished = true;
        _characterAction.BreakWork();
        characterAction.TakenItemForEatingPlace = null;

        if (breakEating) {
            if (tryingToEatFrom.ItemPlace == ItemContainer.Pile) {
                var pileFoodConsumed = tryingToEatFrom.GetComponent<PileObject>();
                if (pileFoodConsumed != null)
                    pileFoodConsumed.TryDestroyPileOnFinishedEatingFromPile();
            }
        }

        EatingItem = null;
    }

    /// <summary>
    /// Food maps to eating, drink to drinking, and wound and sickness healing to their own types.
    /// Any other component falls back to eating.
    /// </summary>
    private WorkType GetConsumingWorkType(Item item)
    {
        if (item.MainComponent == ItemComponentType.Food)
            return WorkType.Eating;

        if (item.MainComponent == ItemComponentType.Drink)
            return WorkType.Drinking;

        if (item.MainComponent == ItemComponentType.HealWounds)
            return WorkType.Healing;

        if (item.MainComponent == ItemComponentType.HealSickness)
            return WorkType.TakingMedicines;

        return WorkType.Eating;
    }
}
