/*
 * Lets characters eat at a building. Sending a character takes one unit of the chosen item, puts a
 * one-unit copy into this place's own non-rotting inventory, and walks the character here. On
 * arrival, StartInteraction hands the copy to the character's EatingObject, which runs the eating
 * itself. _charactersSentToEat tracks characters still on their way, so a break can return their
 * copy to its source. The place stays registered with the interactive object manager between Start
 * and OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class EatingPlaceObject : InteractiveObjectBase {
    private EatingComponentData _eatingComponent;

    private Inventory _inventory;
    private Item _itemToEat;

    /// <summary>
    /// Characters sent here that have not yet arrived. Each is removed on arrival, on a break, or
    /// when sending fails.
    /// </summary>
    private List<CharacterAction> _charactersSentToEat = new List<CharacterAction>();

    public bool IsPrioritized {
        get;
        private set;
    }


    public override BuildingComponentDataBase ComponentData => _eatingComponent;

    protected void Start() => StaticTagFinder.InteractiveObjectManager.RegisterEatingPlace(this);

    protected void OnDestroy()
    {
        if (StaticTagFinder.InteractiveObjectManager != null)
            StaticTagFinder.InteractiveObjectManager.UnregisterEatingPlace(this);
    }

    public List<int> GetAvailableItems() => _eatingComponent.AvailableItems;

#region Initialization

    public void InitData(EatingComponentData eatingComponentData, Building building)
    {
        IsPrioritized = eatingComponentData.ShowButtons;
        WorkPoints = building.BuildingModel.WorkPoints;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        _transform = building.BuildingModel.GetSimpleWorkpoint;

        _eatingComponent = eatingComponentData;
        Building = building;

        // The inventory is created once, with rotting disabled so carried copies do not spoil on
        // the way.
        if (_inventory == null) {
            _inventory = gameObject.AddComponent<Inventory>();
            _inventory.Slots = 100;
            _inventory.DisableFoodRotting = true;
        }

        _inventory.ItemPlace = ItemContainer.PassiveCrafting;
    }
#endregion
#region Interface

    /// <summary>
    /// Picks the common inventory's item with this id that is closest to rotting; an unknown id
    /// returns false.
    /// </summary>
    public bool SendSelectedCharacterToWork(int idItemToEat)
    {
        var foundItem = StaticTagFinder.CommonInventory.Inventory.GetItemWithLowestTimeToRotWithId(idItemToEat);

        if (foundItem != null)
            return SendSelectedCharacterToWork(foundItem);
        return false;
    }

    public bool SendSelectedCharacterToWork(Item itemToEat)
    {
        Debug.Log("SendSelectedCharacterToWork");

        _characterAction = StaticTagFinder.UnitsManager.SelectedCharacterAction;

        // A character that is already on its way, or already eating, is refused.
        if (_charactersSentToEat.Contains(_characterAction) || _characterAction.TargetInteractive == _characterAction.EatingObject) {
            _characterAction = null;
            return false;
        }

        _charactersSentToEat.Add(_characterAction);

        var canEat = _characterAction.CanUseItem(itemToEat);

        if (!canEat) {
            _uiInteractionPanel.TryCollapseButtons();
            _charactersSentToEat.Remove(_characterAction);
            _characterAction = null;
            Debug.Log("Character is full.");
            return false;
        }

        // The item id is stored as the action number, and the source inventory is recorded so a
        // break can return the copy.
        _characterAction.ActionNumberChoosen = itemToEat.Id;
        _characterAction.TakenItemFromInventory = itemToEat.InInventory;
        var commonInventory = StaticTagFinder.CommonInventory.Inventory;
        Debug.Log("remove one item from common inventory: " + itemToEat);

        // A one-unit copy goes into this place's inventory. The source loses its unit only at the
        // RemoveOneItem below, after the walk check.
        var item = new Item(itemToEat);
        item.Amount = 1;
        item.InInventory = _inventory;
        _inventory.Items.Add(item);

        // A copy left from an earlier send goes back to its source before the new copy replaces
        // it.
        if (_characterAction.TakenItemForEatingPlace != null) TakeItemBackToSource(_characterAction);

        _characterAction.TakenItemForEatingPlace = item;

        var success = StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);

        // isSameUnit holds when the character is interacting with its own eating object. In that
        // case a failed send keeps the copy, the source still loses a unit, and the method returns
        // false.
        var isSameUnit = _characterAction.TargetInteractive == _characterAction.EatingObject &&
                         _characterAction.IsInteractingWithObject;

        // When walking fails or blocking work is still running, the copy is removed and the send
        // is undone.
        if (!canEat || !success || (_characterAction.ProgressBar.IsBlockingMoving &&
                                    !_characterAction.ProgressBar.HasWorkEnded)) {
            if (!isSameUnit) {
                Debug.LogFormat("giving back item {0}, interaction stopped", item.Name);
                _inventory.Items.Remove(item);
                _characterAction.TakenItemForEatingPlace = null;
                _uiInteractionPanel.TryCollapseButtons();
                _charactersSentToEat.Remove(_characterAction);
                _characterAction = null;

                return false;
            }
        }

        itemToEat.InInventory.RemoveOneItem(itemToEat);

        _uiInteractionPanel.TryCollapseButtons();

        if (isSameUnit)
            return false;

        _characterAction.ForceSprint();
        return true;
    }

    /// <summary>
    /// Uses the selected character for both GoToWork and _characterAction.
    /// </summary>
    public override bool SendSelectedCharacterToWork()
    {
        _characterAction = StaticTagFinder.UnitsManager.SelectedCharacterAction;
        var success = StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
        _characterAction.TargetInteractive = this;

        if (_characterAction.ProgressBar.IsBlockingMoving && !_characterAction.ProgressBar.HasWorkEnded) return false;

        _characterAction.ForceSprint();
        return success;
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        TryStopButtonGlow();
        Debug.Log("ACTION NUMBER: " + actionNumber);

        // On arrival the carried copy becomes the item to eat. It is passed on with the recorded
        // source, so a break inside EatingObject returns it there.
        _itemToEat = characterAction.TakenItemForEatingPlace;

        if (_charactersSentToEat.Contains(characterAction))
            _charactersSentToEat.Remove(characterAction);

        if (_itemToEat != null) {
            characterAction.EatingObject.StartEatItem(characterAction, _itemToEat,
                characterAction.TakenItemFromInventory);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Acts only for a character still on its way; after arrival the character is off the list and
    /// this does nothing.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        if (_charactersSentToEat.Contains(characterAction)) {
            _charactersSentToEat.Remove(characterAction);
            TakeItemBackToSource(characterAction);
            characterAction.Character.CallOnCharacterStateChanged();
            characterAction.TakenItemForEatingPlace = null;
            characterAction.NavMeshAgent.isStopped = false;
        }
    }

    /// <summary>
    /// Moves the carried copy back to the inventory recorded at send time; does nothing if there is
    /// no copy.
    /// </summary>
    private void TakeItemBackToSource(CharacterAction characterAction)
    {
        var item = characterAction.TakenItemForEatingPlace;
        var sourceInventory = characterAction.TakenItemFromInventory;

        if (item != null) InventoryManager.MoveItemToAnotherInventory(item, sourceInventory);
    }

    /// <summary>
    /// Consumes the _itemToEat set by the last StartInteraction; breakEating is false when that
    /// item has no inventory.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        var breakEating = true;

        if (_itemToEat.InInventory == null)
            breakEating = false;

        characterAction.ConsumeItem(_itemToEat, breakEating);

        Debug.Log("Hunger: " + StaticTagFinder.UnitsManager.SelectedCharacterAction.Character.Statistics.Hunger);

        characterAction.BreakWork();
    }
#endregion
}
