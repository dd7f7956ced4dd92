/*
 * Builds and runs the floating ring of interaction buttons shown over a world object. Init makes
 * one large front button for the first visible interactive object and small side buttons for the
 * rest, with special sets for trebuchet, dormitory and eating objects. Every button it creates
 * goes into _allButtons, so sprite refresh, background toggling and teardown can reach all of them
 * at once. The panel follows its object through UiStickToObject and is shown or hidden by the
 * first object's visibility event and the node-hidden flag. Side buttons slide out by animating
 * the spacing of two horizontal layout groups, and repair state reorders the building's objects
 * and rebuilds the whole panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implements IPointerExitHandler so that moving the pointer off the panel starts the collapse
/// animation through OnPointerExit.
/// </summary>
public class UiInteractionPanel : UiBaseObject, IPointerExitHandler
{
    /// <summary>
    /// Prefab for a one-shot flash effect; SetOneFlashButtonGlow spawns it at most once per panel
    /// because _isFlashTriggered is never reset.
    /// </summary>
    public Animator UiButtonFlashPrefab;
    private Animator _uiFlash;
    private bool _isFlashTriggered;

    public RectTransform LeftArrow;
    public RectTransform RightArrow;
    /// <summary>
    /// Prefab for a glow that stays behind the front button until StopButtonGlow destroys it;
    /// _isGlowTriggered stops a second glow from being spawned meanwhile.
    /// </summary>
    public GameObject UiButtonGlow;
    private GameObject _uiGlow;
    private bool _isGlowTriggered;
    public UiStickToObject UiStickToObject;
    public UiInteractionButton UiButtonPrefab;
    public UiItemInteractionButton UiItemButtonPrefab;
    public UiInteractionItemTooltipButton UiItemsButtonPrefab;
    public UiInteractionButton UiButtonPrefabSmall;
    public UiItemInteractionButton UiItemButtonPrefabSmall;
    public UiInteractionItemTooltipButton UiItemsButtonPrefabSmall;
    public UiInteractionCountButton UiInteractionCountButtonPrefabSmall;
    public Transform FrontButtonHolder;
    public Transform LeftButtonsHolder;
    public Transform RightButtonsHolder;
    public HorizontalLayoutGroup LeftHorizontalLayout;
    public HorizontalLayoutGroup RightHorizontalLayout;
    /// <summary>
    /// Slots for eating buttons, filled in order; their count caps how many eating buttons can
    /// exist, and items beyond it get no button.
    /// </summary>
    public List<Transform> EatingButtonHolders = new List<Transform>();
    /// <summary>
    /// Also stored in _allButtons, so RebuildPanel's loop destroys it along with the side buttons.
    /// </summary>
    private UiInteractionButton _frontButton;

    /// <summary>
    /// Holds the front, side, trebuchet, dormitory and eating buttons alike; the left/right checks
    /// tell them apart by parent transform, not by list position.
    /// </summary>
    private List<UiInteractionButton> _allButtons = new List<UiInteractionButton>();
    /// <summary>
    /// Init stores a private copy here, so RemoveHiddenInteractives can drop hidden entries without
    /// changing the caller's list.
    /// </summary>
    private List<InteractiveObjectBase> _interactiveObjects = new List<InteractiveObjectBase>();

    /// <summary>
    /// Units of layout spacing added or removed per frame by the expand and collapse coroutines.
    /// </summary>
    private float _animationSpeed = 12;
    /// <summary>
    /// A single cached wait object, reused on every expand and collapse instead of allocating a new
    /// one each time.
    /// </summary>
    private readonly WaitForSeconds _animationDelay = new WaitForSeconds(0.15f);
    /// <summary>
    /// Horizontal distance the arrows are pushed outward in the collapsed state; expanding puts
    /// them back at x = 0.
    /// </summary>
    private float _expandedArrowOffset = 32;

    /// <summary>
    /// Once true, OnActivityStateChange forces the panel hidden whatever visibility state the
    /// object reports.
    /// </summary>
    public bool IsHiddenByNode { get; private set; }
    public bool IsVisible => WantToBeActive;

    /// <summary>
    /// Both handles are cleared in SetCollapsedState, and the expanding one also when its coroutine
    /// finishes.
    /// </summary>
    private Coroutine _collapsingCoroutine;
    private Coroutine _expandingCoroutine;
    /// <summary>
    /// True only after ButtonsExpanding runs to the end; the public TryCollapseButtons checks it.
    /// </summary>
    private bool _isExpanded;

    /// <summary>
    /// Guards the inventory-change subscription so RefreshEatingButtons is attached at most once.
    /// </summary>
    private bool _eatingButtonsAttached;
    /// <summary>
    /// Kept even when ShowButtons is false, because RefreshEatingButtons reads ShowButtons from it
    /// on every inventory change.
    /// </summary>
    private EatingComponentData _eatingCompData;
    private EatingPlaceObject _eatingPlaceObject;
    /// <summary>
    /// Reused by index in RefreshEatingButtons: button n always sits in EatingButtonHolders[n].
    /// </summary>
    private List<UiItemInteractionButton> _eatingButtons = new List<UiItemInteractionButton>();

    //dormitory
    private UiInteractionCountButton _dormitoryBedButton;
    /// <summary>
    /// Saved by RefreshDormitoryButtons so the deferred characters-initialized callback can still
    /// reach the dormitory.
    /// </summary>
    private DormitoryObject _dormitoryObject;
    /// <summary>
    /// Cleared while the front button shows progress, collect, resume-work or gate-defense states;
    /// while false, the arrows are hidden and ExpandButtons does nothing.
    /// </summary>
    private bool _isExpandingActive = true;

    /// <summary>
    /// Re-entry guard: RebuildRepairButtons ends by calling Init again, and this flag makes that
    /// inner Init take the normal build path instead of rebuilding again.
    /// </summary>
    private bool _rebuildingRepairObject;

    private void Start()
    {
        Type = UiSelectableType;
        SubscribeToDisabler();

        // Any window opening snaps the side buttons closed at once through the private
        // TryCollapseButtons overload.
        Elvivia.Windows.UiBaseWindow.OnWindowOpened += TryCollapseButtons;
    }

    private void OnDestroy()
    {
        // The event is static, so without this removal it would keep calling into a destroyed
        // panel.
        Elvivia.Windows.UiBaseWindow.OnWindowOpened -= TryCollapseButtons;

        // The manager may already be gone during scene teardown, so it is checked before
        // unregistering.
        if (UiManager.Instance != null)
        {
            UiManager.Instance.UnregisterInteractionPanel(GetInstanceID());
        }

        UnregisterEatingButtons();
        UnregisterButtonVisibility();
        UnubsribeFromDisabler();
    }

    /// <summary>
    /// Wraps the single object in a list and passes it to the list overload.
    /// </summary>
    public void Init(InteractiveObjectBase interactiveObject, Transform objectToFollow)
    {
        Init(new List<InteractiveObjectBase>() { interactiveObject }, objectToFollow);
    }

    /// <summary>
    /// Only the first object's visibility drives the panel; the subscription is made before hidden
    /// objects are filtered out.
    /// </summary>
    private void RegisterButtonVisibilityOnFirstObject()
    {
        _interactiveObjects[0].OnInteractionVisibilityStateChange += OnActivityStateChange;
    }

    /// <summary>
    /// Assumes _interactiveObjects still has an entry at index 0.
    /// </summary>
    public void UnregisterButtonVisibility()
    {
        _interactiveObjects[0].OnInteractionVisibilityStateChange -= OnActivityStateChange;
    }

    public void RefreshSprites()
    {
        for (int i = 0; i < _allButtons.Count; i++)
        {
            _allButtons[i].RefreshSprites();
        }
    }

    public void SetButtonSpritesForMainButton(InteractiveButtonIconPaths iconPaths)
    {
        if (_frontButton != null)
        {
            _frontButton.SetButtonSprites(iconPaths);
        }
    }

    /// <summary>
    /// Only the first RepairObject in the list is checked. It returns true when that object is
    /// below full HP, and false when there is none.
    /// </summary>
    private bool DoesNeedRepair(List<InteractiveObjectBase> interactiveObjects)
    {
        for (int i = 0; i < interactiveObjects.Count; i++)
        {
            var repairObj = interactiveObjects[i] as RepairObject;
            if (repairObj != null)
            {
                return !repairObj.HaveFullHp;
            }
        }

        return false;
    }

    /// <summary>
    /// Either hands off to RebuildRepairButtons, which reorders the building's objects and comes
    /// back here with the guard set, or builds the front button and the side buttons for the
    /// objects that are still visible.
    /// </summary>
    public void Init(List<InteractiveObjectBase> interactiveObjects, Transform objectToFollow)
    {
        _interactiveObjects = new List<InteractiveObjectBase>(interactiveObjects);

        // A damaged building is first rearranged, so the repair object becomes the front button or
        // is hidden, depending on RebuildRepairButtons.
        if (!_rebuildingRepairObject && DoesNeedRepair(_interactiveObjects))
        {
            _rebuildingRepairObject = true;
            RebuildRepairButtons(_interactiveObjects[0].Building, _interactiveObjects.Find(x => x is RepairObject) as RepairObject);
            _rebuildingRepairObject = false;
        }
        else
        {
            // Subscribes to index 0 before RemoveHiddenInteractives runs, so the object watched
            // can be a hidden one that then gets no button.
            RegisterButtonVisibilityOnFirstObject();
            UiStickToObject.ObjectToFollow = objectToFollow;
            RemoveHiddenInteractives();

            // With no visible objects left, no front button is made and only the arrows are
            // updated.
            if (_interactiveObjects.Count > 0)
            {
                var compData = _interactiveObjects[0].ComponentData;

                bool isUpgradeComp = compData is UpgradeComponentData;
                bool isRepairComp = compData is RepairComponentData;
                bool isDormitoryComp = compData is DormitoryComponentData;
                bool isTrebuchetComp = compData is TrebuchetComponentData;

                // Upgrade and repair fronts need the item-tooltip variant so they can list item
                // costs.
                if (isUpgradeComp || isRepairComp)
                {
                    _frontButton = Instantiate(UiItemsButtonPrefab, FrontButtonHolder);
                }
                else
                {
                    _frontButton = Instantiate(UiButtonPrefab, FrontButtonHolder);
                }

                // The front button gets true for this flag, and every side button gets false.
                _frontButton.Initialize(_interactiveObjects[0], this, true, _interactiveObjects[0].ComponentData);
                _allButtons.Add(_frontButton);

                // For an upgrade, the tooltip shows the upgrade cost, which SetItemTooltipData may
                // replace with an empty list for blocked target buildings.
                if (isUpgradeComp)
                {
                    var upgradeComp = compData as UpgradeComponentData;
                    var nextBuildingData = StaticTagFinder.IODatabase.GetBuildingData(upgradeComp.NextBuildingId);
                    SetItemTooltipData((UiInteractionItemTooltipButton)_frontButton, nextBuildingData, upgradeComp);
                }
                else if (isRepairComp)
                {
                    var repairObject = _interactiveObjects[0] as RepairObject;
                    repairObject.SetRepairButton(_frontButton as UiInteractionItemTooltipButton);
                }
                else if (isDormitoryComp)
                {
                    // Dormitories also get a bed count button on the left, and the front button
                    // resets the selected action number before sending a unit to work.
                    InitDormitoryButtons((DormitoryComponentData)compData, (DormitoryObject)_interactiveObjects[0]);

                    _frontButton.SetActionBeforeSendToWork(ResetSelectedCharacterActionNumber);
                }
                else if (isTrebuchetComp)
                {
                    InitTrebuchetButtons((TrebuchetComponentData)compData, (TrebuchetObject)_interactiveObjects[0]);
                }

                // A null building means a custom object such as a pile or trigger, whose tooltip
                // key comes from its type instead.
                var building = _interactiveObjects[0].Building;

                if (building != null)
                {
                    // Fake build data supplies the name directly; a repair front always shows the
                    // "GuiRepair" key instead.
                    if (building.UseFakeBuildData)
                    {
                        _frontButton.InitTooltip(isRepairComp ? "GuiRepair" : building.FakeBuildingData.Name);
                    }
                    else
                    {
                        var buildingData = StaticTagFinder.IODatabase.GetBuildingData(_interactiveObjects[0].Building.BuildingId);

                        if (buildingData != null)
                        {
                            Debug.LogFormat("setting building with id: {0}  NAME: {1}", buildingData.Id, buildingData.Name);

                            // A repair front re-links itself to the repair object instead of
                            // getting a name tooltip. In IsPtaki mode, a building flagged
                            // BlockInDemo gets the tooltip tag from PetsManager; any other
                            // building shows its data name.
                            if (isRepairComp)
                            {
                                var repairBuilding = _interactiveObjects[0] as RepairObject;
                                repairBuilding.SetRepairButton(_frontButton as UiInteractionItemTooltipButton);
                            }
                            else if (PetsManager.IsPtaki && buildingData.BlockInDemo)
                            {
                                _frontButton.InitTooltip(PetsManager.GetTooltipTag());
                            }
                            else
                            {
                                _frontButton.InitTooltip(buildingData.Name);
                            }
                        }
                    }
                }
                else
                {
                    _frontButton.InitTooltip(GetTooltipForCustomInteractiveObject(_interactiveObjects[0]));
                }
            }

            // Index 0 already owns the front button, so side buttons start from index 1.
            if (_interactiveObjects.Count > 1)
            {
                for (int i = 1; i < _interactiveObjects.Count; i++)
                {
                    var compData = _interactiveObjects[i].ComponentData;

                    // Eating objects get item buttons in the eating slots, not a side button in
                    // the right holder.
                    if (compData is EatingComponentData)
                    {
                        _eatingPlaceObject = _interactiveObjects[i] as EatingPlaceObject;
                        _eatingCompData = (EatingComponentData)compData;
                        // When ShowButtons is false, the data is still stored but no eating
                        // buttons are created.
                        if (!_eatingCompData.ShowButtons)
                        {
                            continue;
                        }
                        InitEatingButtons(_interactiveObjects[i], _eatingCompData);
                    }
                    else
                    {
                        var isUpgradeComp = compData is UpgradeComponentData;
                        var isRepairComp = compData is RepairComponentData;

                        // Side upgrade buttons use the small item-tooltip prefab so they can show
                        // the upgrade cost.
                        if (isUpgradeComp)
                        {
                            var uiItemButton = Instantiate(UiItemsButtonPrefabSmall, RightButtonsHolder);
                            uiItemButton.Initialize(_interactiveObjects[i], this, false, compData);
                            uiItemButton.InitComponentDataForButton(compData);
                            // Each new side button is moved to the front of the holder, so later
                            // objects come before earlier ones in sibling order.
                            uiItemButton.transform.SetAsFirstSibling();
                            var upgradeComp = compData as UpgradeComponentData;
                            var nextBuildingData = StaticTagFinder.IODatabase.GetBuildingData(upgradeComp.NextBuildingId);
                            SetItemTooltipData(uiItemButton, nextBuildingData, upgradeComp);
                            _allButtons.Add(uiItemButton);
                        }
                        else if (!(compData is SleepComponentData || isRepairComp))
                        {
                            // Sleep and repair objects get no side button; every other component
                            // type gets a plain small button on the right.
                            var uiButton = Instantiate(UiButtonPrefabSmall, RightButtonsHolder);
                            uiButton.Initialize(_interactiveObjects[i], this, false, compData);
                            uiButton.InitComponentDataForButton(compData);
                            uiButton.transform.SetAsFirstSibling();
                            _allButtons.Add(uiButton);
                        }
                    }
                }
            }

            // Runs after all buttons exist, because arrow visibility depends on which holders
            // contain buttons.
            SetArrows();
        }
    }

    /// <summary>
    /// Chooses the cost list shown in an upgrade tooltip. In IsPtaki mode, a target flagged
    /// BlockInDemo shows an empty list, and in IsSsaki mode a target flagged BlockInPreview does
    /// the same; a null target, or neither mode, shows the full UpgradeCost.
    /// </summary>
    private void SetItemTooltipData(UiInteractionItemTooltipButton uiButton, BuildingBaseData nextBuildingData, UpgradeComponentData upgradeCompData)
    {
        if (PetsManager.IsPtaki)
        {
            uiButton.SetTooltipData(nextBuildingData != null && nextBuildingData.BlockInDemo
                ? new List<ItemInfo>()
                : upgradeCompData.UpgradeCost);
        }
        else if (PetsManager.IsSsaki)
        {
            uiButton.SetTooltipData(nextBuildingData != null && nextBuildingData.BlockInPreview
                ? new List<ItemInfo>()
                : upgradeCompData.UpgradeCost);
        }
        else
        {
            uiButton.SetTooltipData(upgradeCompData.UpgradeCost);
        }
    }

    /// <summary>
    /// Maps an object type to a tooltip key. The checks run in order and the first match wins, so a
    /// type that passes several checks gets the earlier key.
    /// </summary>
    private string GetTooltipForCustomInteractiveObject(InteractiveObjectBase interactiveObject)
    {
        if (interactiveObject is ExpeditionTrigger)
        {
            return "TooltipTextEvent";
        }
        if (interactiveObject is HideObject)
        {
            return "TooltipHideObject";
        }
        if (interactiveObject is BastionBox)
        {
            return "TooltipBastionBox";
        }
        if (interactiveObject is VegetableObject)
        {
            return "TooltipVegetablesPile";
        }
        if (interactiveObject is PileObject)
        {
            return "TooltipPile";
        }
        if (interactiveObject is BurnCorpseObject)
        {
            return "TooltipBurnCorpse";
        }
        if (interactiveObject is DemolishObject)
        {
            return "TooltipRemoveObstacle";
        }
        if (interactiveObject is ScavengeSpawner)
        {
            var spawner = interactiveObject as ScavengeSpawner;
            // Spawners pick a blocked or normal return-to-castle key based on their own blocked
            // flag.
            return spawner.IsBlockedOrIsPtakiAndPtakiBlocked ? "TooltipReturnToCastleBlocked" : "TooltipReturnToCastle";
        }


        // An unmapped type is logged and returns an empty string, which is then used as the
        // tooltip key.
        Debug.LogFormat("<color=red>No tooltip for object: </color>" + interactiveObject.GetType(), string.Empty);
        return String.Empty;
    }

    /// <summary>
    /// Linear search that returns the first button bound to the object; if there is none, it logs a
    /// warning and returns null.
    /// </summary>
    public UiInteractionButton GetObjectButton(InteractiveObjectBase interactiveObject)
    {
        for (int i = 0; i < _allButtons.Count; i++)
        {
            if (_allButtons[i].InteractiveObject == interactiveObject)
            {
                return _allButtons[i];
            }
        }

        Debug.LogWarning("Can't find interaction button");
        return null;
    }

    /// <summary>
    /// Runs before the dormitory front button sends a unit to work, so the selected action number
    /// becomes 0.
    /// </summary>
    private void ResetSelectedCharacterActionNumber()
    {
        StaticTagFinder.UnitsManager.SelectedCharacterAction.ActionNumberChoosen = 0;
    }

    /// <summary>
    /// Builds four left-side buttons on one trebuchet. Short, medium and long set action numbers 1,
    /// 2 and 3 and form the attack group; unload also sets 1 but stays outside that group.
    /// </summary>
    private void InitTrebuchetButtons(TrebuchetComponentData compData, TrebuchetObject trebuchetObject)
    {
        List<UiInteractionButton> attackButtons = new List<UiInteractionButton>();

        //short
        var shortButton = Instantiate(UiButtonPrefabSmall, LeftButtonsHolder);
        shortButton.Initialize(trebuchetObject, this, false, compData);
        shortButton.SetActionNumberOnSendToWork(1);
        shortButton.SetButtonSprites(StaticTagFinder.IODatabase.TrebuchetShortAttackIcon);
        shortButton.InitTooltip("GuiTrebuchetLoadRangeShort");
        _allButtons.Add(shortButton);
        attackButtons.Add(shortButton);
        // Each button moves to the front, so the final sibling order is unload, long, medium,
        // short.
        shortButton.transform.SetAsFirstSibling();

        //medium
        var mediumButton = Instantiate(UiButtonPrefabSmall, LeftButtonsHolder);
        mediumButton.Initialize(trebuchetObject, this, false, compData);
        mediumButton.SetActionNumberOnSendToWork(2);
        mediumButton.SetButtonSprites(StaticTagFinder.IODatabase.TrebuchetMediumAttackIcon);
        mediumButton.InitTooltip("GuiTrebuchetLoadRangeMedium");
        _allButtons.Add(mediumButton);
        attackButtons.Add(mediumButton);
        mediumButton.transform.SetAsFirstSibling();

        //long
        var longButton = Instantiate(UiButtonPrefabSmall, LeftButtonsHolder);
        longButton.Initialize(trebuchetObject, this, false, compData);
        longButton.SetActionNumberOnSendToWork(3);
        longButton.SetButtonSprites(StaticTagFinder.IODatabase.TrebuchetLongAttackIcon);
        longButton.InitTooltip("GuiTrebuchetLoadRangeLong");
        _allButtons.Add(longButton);
        attackButtons.Add(longButton);
        longButton.transform.SetAsFirstSibling();

        //unload 
        var unloadButton = Instantiate(UiButtonPrefabSmall, LeftButtonsHolder);
        unloadButton.Initialize(trebuchetObject, this, false, compData);
        // Unload shares action number 1 with the short attack; it is told apart only by being
        // passed separately to SetAttackButtonsRef.
        unloadButton.SetActionNumberOnSendToWork(1);
        unloadButton.SetButtonSprites(StaticTagFinder.IODatabase.TrebuchetLongAttackIcon);
        unloadButton.InitTooltip("GuiTrebuchetUnload");
        _allButtons.Add(unloadButton);
        unloadButton.transform.SetAsFirstSibling();

        // The trebuchet keeps these references to change the buttons later, with the three attack
        // buttons as a list and unload on its own.
        trebuchetObject.SetAttackButtonsRef(attackButtons, unloadButton);
    }

    /// <summary>
    /// The bed button is bound to the dormitory's BedSleepingManager, not to the dormitory object
    /// itself.
    /// </summary>
    private void InitDormitoryButtons(DormitoryComponentData compData, DormitoryObject dormitoryObject)
    {
        _dormitoryBedButton = Instantiate(UiInteractionCountButtonPrefabSmall, LeftButtonsHolder);
        _dormitoryBedButton.Initialize(dormitoryObject.BedSleepingManager, this, false, compData);
        _dormitoryBedButton.SetButtonSprites(StaticTagFinder.IODatabase.BedSleepButtonIcon);
        _dormitoryBedButton.InitTooltip("TooltipDormitorySleepInBed");
        _allButtons.Add(_dormitoryBedButton);
        _dormitoryBedButton.transform.SetAsFirstSibling();

        RefreshDormitoryButtons(dormitoryObject);
    }

    /// <summary>
    /// Updates the bed count now, or after characters finish initializing, and by default snaps the
    /// side buttons closed.
    /// </summary>
    public void RefreshDormitoryButtons(DormitoryObject dormitoryObject, bool collapseButtons = true)
    {
        _dormitoryObject = dormitoryObject;
        // Bed counts depend on character state, so the update waits for the initialization event
        // when characters are not ready yet.
        if (!StaticTagFinder.CharactersManager.IsInitialized)
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RefreshDormitoryButtonsOnCharactersInitialized;
        }
        else
        {
            SetDormitoryButtonsActivity();
        }

        if (collapseButtons)
        {
            InstantCollapseButtons();
        }
    }

    /// <summary>
    /// One-shot handler: it updates the button and then removes itself from the event.
    /// </summary>
    private void RefreshDormitoryButtonsOnCharactersInitialized()
    {
        SetDormitoryButtonsActivity();
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= RefreshDormitoryButtonsOnCharactersInitialized;
    }

    /// <summary>
    /// The button stays active in every case; only whether it can be clicked and the count it shows
    /// change.
    /// </summary>
    private void SetDormitoryButtonsActivity()
    {
        int charactersCountInteractingWithBed = _dormitoryObject.GetCharactersCountInteractingWithBedsOrSentToBed();
        int totalBedCount = _dormitoryObject.GetTotalBedCount();

        _dormitoryBedButton.gameObject.SetActive(true);

        // Clickable only while free beds remain; with 4 beds and 3 characters using or sent to
        // them it is clickable and shows 3 of 4, and at 4 of 4 it is disabled.
        _dormitoryBedButton.SetButtonInteractable(totalBedCount - charactersCountInteractingWithBed > 0, resetBackgroundSpriteToGray: false);
        _dormitoryBedButton.SetCount(charactersCountInteractingWithBed, totalBedCount);
    }

    /// <summary>
    /// Creates one button per available food item that is in stock, packed into the eating slots in
    /// order.
    /// </summary>
    private void InitEatingButtons(InteractiveObjectBase interactiveObjectBase, EatingComponentData eatingCompData)
    {
        var inventory = StaticTagFinder.CommonInventory.Inventory;
        var availableItems = eatingCompData.AvailableItems.ToArray();
        int holderId = 0;
        for (int i = 0; i < availableItems.Length; i++)
        {
            // holderId advances only for items that are in stock. With items A, B and C, two
            // slots, and only A and C in stock, A goes to slot 0 and C to slot 1.
            if (inventory.HaveAnyItemOfId(availableItems[i]) && holderId < EatingButtonHolders.Count)
            {
                var eatingButton = Instantiate(UiItemButtonPrefabSmall, EatingButtonHolders[holderId]);
                eatingButton.InitItemButton(interactiveObjectBase, this, false, availableItems[i], eatingCompData);
                _allButtons.Add(eatingButton);
                _eatingButtons.Add(eatingButton);
                holderId++;
            }
        }
        // Subscribes to inventory changes so the buttons follow stock levels.
        RegisterEatingButtons(interactiveObjectBase as EatingPlaceObject);
    }

    /// <summary>
    /// Reorders the building's own InteractiveObjects list and hidden flags for the repair state,
    /// re-registers or removes the eating buttons, and then rebuilds all buttons.
    /// </summary>
    public void RebuildRepairButtons(Building building, RepairObject repairObject)
    {
        Debug.Log("RebuildRepairButtons");
        var compData = (RepairComponentData)repairObject.ComponentData;

        // When destroyed, the repair object moves to index 0 and stays visible while every other
        // object is hidden, so the panel shows only the repair button.
        if (repairObject.IsDestroyed)
        {
            building.InteractiveObjects.Remove(repairObject);
            building.InteractiveObjects.Insert(0, repairObject);

            for (int i = 0; i < building.InteractiveObjects.Count; i++)
            {
                building.InteractiveObjects[i].IsHidden = i != 0;
            }
        }
        else
        {
            // Otherwise every RepairObject is hidden and moved to the end, and the rest are shown.
            // The loop runs backwards, so the elements that shift left into a moved object's place
            // have already been visited.
            for (int i = building.InteractiveObjects.Count - 1; i >= 0; i--)
            {
                var intObject = building.InteractiveObjects[i];
                if (intObject is RepairObject)
                {
                    intObject.IsHidden = true;
                    building.InteractiveObjects.Remove(intObject);
                    building.InteractiveObjects.Insert(building.InteractiveObjects.Count, intObject);
                }
                else
                {
                    intObject.IsHidden = false;
                }
            }
        }

        // The rebuild works on a copy of the reordered list, taken after the hidden flags are set.
        _interactiveObjects = new List<InteractiveObjectBase>(building.InteractiveObjects);

        var eatingPlaceObject = _interactiveObjects.Find(x => x is EatingPlaceObject);

        // Eating buttons are torn down while the building is destroyed and the inventory
        // subscription is restored otherwise. RegisterEatingButtons only subscribes and does not
        // create buttons.
        if (eatingPlaceObject != null)
        {
            if (repairObject.IsDestroyed)
            {
                UnregisterEatingButtons();
            }
            else
            {
                RegisterEatingButtons(eatingPlaceObject as EatingPlaceObject);
            }
        }

        RebuildPanel();

    }

    /// <summary>
    /// Destroys every button, removes the visibility handler from every object so Init's new
    /// subscription is not added twice, and then runs Init again with the first object's button
    /// placement as the transform to follow.
    /// </summary>
    private void RebuildPanel()
    {
        for (int i = 0; i < _allButtons.Count; i++)
        {
            Destroy(_allButtons[i].gameObject);
        }

        _allButtons.Clear();

        if (_frontButton != null)
        {
            Destroy(_frontButton.gameObject);
            _frontButton = null;
        }

        for (int i = 0; i < _interactiveObjects.Count; i++)
        {
            _interactiveObjects[i].OnInteractionVisibilityStateChange -= OnActivityStateChange;
        }

        // Reached with _rebuildingRepairObject set when called through Init, so this call builds
        // buttons instead of rebuilding again.
        Init(_interactiveObjects, _interactiveObjects[0].GetButtonPlaceAndSetIfNeeded);

        // New buttons have their sprites refreshed once Init has created them all.
        for (int i = 0; i < _allButtons.Count; i++)
        {
            _allButtons[i].RefreshSprites();
        }
    }

    /// <summary>
    /// Walks backwards so removing an entry does not skip the next one.
    /// </summary>
    private void RemoveHiddenInteractives()
    {
        for (int i = _interactiveObjects.Count - 1; i >= 0; i--)
        {
            if (_interactiveObjects[i].IsHidden)
            {
                _interactiveObjects.Remove(_interactiveObjects[i]);
            }
        }
    }

    /// <summary>
    /// Does nothing for a null object or when already subscribed; it never creates buttons itself.
    /// </summary>
    public void RegisterEatingButtons(EatingPlaceObject eatingPlaceObject)
    {
        if (eatingPlaceObject != null)
        {
            if (!_eatingButtonsAttached)
            {
                StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged += RefreshEatingButtons;
                _eatingButtonsAttached = true;
            }
        }
    }

    /// <summary>
    /// Only acts when a subscription exists and the common inventory is still present, for example
    /// during teardown. It then destroys the eating buttons and empties their list.
    /// </summary>
    private void UnregisterEatingButtons()
    {
        if (_eatingButtonsAttached && StaticTagFinder.CommonInventory != null)
        {
            StaticTagFinder.CommonInventory.Inventory.OnInventoryStateChanged -= RefreshEatingButtons;
            _eatingButtonsAttached = false;

            for (int i = 0; i < _eatingButtons.Count; i++)
            {
                var button = _eatingButtons[i];
                if (button != null)
                {
                    Destroy(button.gameObject);
                }
            }
            _eatingButtons.Clear();
        }
    }

    /// <summary>
    /// Hides every eating button, then re-binds them in order to the items still in stock. Existing
    /// buttons are reused by slot index, new ones are created only when stock needs more slots than
    /// there are buttons, and leftovers stay hidden.
    /// </summary>
    private void RefreshEatingButtons(Inventory inventory)
    {
        if (_eatingCompData.ShowButtons)
        {
            for (int i = 0; i < _eatingButtons.Count; i++)
            {
                _eatingButtons[i].gameObject.SetActive(false);
            }

            var availableItems = _eatingCompData.AvailableItems.ToArray();
            int holderId = 0;
            for (int i = 0; i < availableItems.Length; i++)
            {
                if (inventory.HaveAnyItemOfId(availableItems[i]) && holderId < EatingButtonHolders.Count)
                {
                    // Reuses the button in this slot with the new item, so the slot-to-button
                    // mapping stays stable.
                    if (_eatingButtons.Count > holderId) //update existing
                    {
                        _eatingButtons[holderId].InitItemButton(_eatingPlaceObject, this, false, availableItems[i], _eatingCompData);
                        _eatingButtons[holderId].gameObject.SetActive(true);
                    }
                    else //create new
                    {
                        var eatingButton = Instantiate(UiItemButtonPrefabSmall, EatingButtonHolders[holderId]);
                        eatingButton.InitItemButton(_eatingPlaceObject, this, false, availableItems[i], _eatingCompData);
                        _eatingButtons.Add(eatingButton);
                        _allButtons.Add(eatingButton);
                    }

                    holderId++;
                }
            }
        }
    }

    /// <summary>
    /// The visibility requested by the object applies unless the node has hidden the panel, in
    /// which case the panel is always off.
    /// </summary>
    public void OnActivityStateChange(bool state)
    {
        if (!IsHiddenByNode)
        {
            if (state)
            {
                state = true;
            }
        }
        else
        {
            state = false;
        }

        WantToBeActive = state;

        // When shown, the panel is placed over its object at once, with the main camera filled in
        // if none was set yet.
        if (state && UiStickToObject != null && UiStickToObject.ObjectToFollow != null)
        {
            if (UiStickToObject.Camera == null)
            {
                UiStickToObject.Camera = StaticTagFinder.CameraMain;
            }
            UiStickToObject.MoveGUI();
        }
        ChangeActivity();
    }

    /// <summary>
    /// Leaving the node-hidden state sends true, so the panel is shown even if the first object had
    /// asked to be hidden.
    /// </summary>
    public void SetHiddenByNodeState(bool state)
    {
        IsHiddenByNode = state;
        OnActivityStateChange(!IsHiddenByNode);
    }

    public void SetButtonGlowUntilFirstInteraction()
    {
        if (!_isGlowTriggered)
        {
            // Placed as the first child, so it is drawn before, and so beneath, the front button.
            _uiGlow = Instantiate(UiButtonGlow, FrontButtonHolder);
            _uiGlow.transform.SetAsFirstSibling();
            _isGlowTriggered = true;
        }
    }

    public void SetOneFlashButtonGlow()
    {
        if (!_isFlashTriggered && UiButtonFlashPrefab != null)
        {
            _uiFlash = Instantiate(UiButtonFlashPrefab, FrontButtonHolder);
            _uiFlash.transform.SetAsLastSibling();
            _isFlashTriggered = true;
            // Destroyed after 3 seconds; the field is cleared right away because the timed destroy
            // no longer needs it.
            Destroy(_uiFlash.gameObject, 3);
            _uiFlash = null;
        }
    }

    /// <summary>
    /// Resets the trigger so a later call can spawn the glow again.
    /// </summary>
    public void StopButtonGlow()
    {
        if (_isGlowTriggered && _uiGlow != null)
        {
            _isGlowTriggered = false;
            Destroy(_uiGlow);
            _uiGlow = null;
        }
    }

    /// <summary>
    /// This and the other Set*Interaction methods below turn off expanding and change the front
    /// button; the matching Stop methods turn expanding back on and re-read the arrows.
    /// </summary>
    public void StartProgressAnimation()
    {
        _isExpandingActive = false;

        if (_frontButton != null)
        {
            _frontButton.StartProgressAnimation();
        }

        SetArrows();
    }

    public void SetGreenBackgroundFrontButton(BuildingComponentDataBase compBase)
    {
        if (_frontButton != null)
        {
            _frontButton.SetGreenBackground(compBase);
        }
    }

    public void SetRedBackgroundFrontButton(BuildingComponentDataBase compBase)
    {
        if (_frontButton != null)
        {
            var iconPaths = new InteractiveButtonIconPaths()
            {
                BackgroundPath = StaticTagFinder.IODatabase.BlankRedButtonIcon.IconDefaultPath,
                IconDefaultPath = compBase.IconDefaultPath,
                IconHighlightedPath = compBase.IconHighlightedPath,
                IconPressedPath = compBase.IconPressedPath
            };

            // The red background sprite is loaded once and passed in both extra sprite arguments.
            var bgSprite = StaticTagFinder.IODatabase.GetIconForPath(iconPaths.BackgroundPath, false);

            _frontButton.SetButtonSprites(iconPaths, bgSprite, bgSprite);
        }
    }

    public void SetFrontButtonCollectBackground(BuildingComponentDataBase compBase)
    {
        if (_frontButton != null)
        {
            var iconPaths = new InteractiveButtonIconPaths()
            {
                BackgroundPath = StaticTagFinder.IODatabase.CollectButtonIcon.BackgroundPath,
                IconDefaultPath = compBase.IconDefaultPath,
                IconHighlightedPath = compBase.IconHighlightedPath,
                IconPressedPath = compBase.IconPressedPath
            };
            _frontButton.SetButtonSprites(iconPaths);
            _frontButton.InitTooltip("GuiItemsToCollect");
        }
    }

    /// <summary>
    /// Puts the front button into collect mode; itemsRotted is passed through to the button.
    /// </summary>
    public void SetCollectInteraction(bool itemsRotted = false)
    {
        _isExpandingActive = false;

        if (_frontButton != null)
        {
            _frontButton.SetCollectInteraction(itemsRotted);
            _frontButton.InitTooltip("GuiItemsToCollect");
        }

        SetArrows();
    }

    /// <summary>
    /// Restores the front button from its component data and resets the tooltip to the building's
    /// name, so the first object must have a Building.
    /// </summary>
    public void StopCollectInteraction()
    {
        _isExpandingActive = true;

        if (_frontButton != null)
        {
            _frontButton.SetButtonBasedOnComponentData();
            var data = StaticTagFinder.IODatabase.GetBuildingData(_interactiveObjects[0].Building.BuildingId);
            _frontButton.InitTooltip(data.Name);
        }

        SetArrows();
    }

    public void SetResumeWorkInteraction()
    {
        _isExpandingActive = false;

        if (_frontButton != null)
        {
            _frontButton.SetResumeWorkInteraction();
            _frontButton.InitTooltip("GuiInterruptedWork");
        }

        SetArrows();
    }

    /// <summary>
    /// Unlike SetResumeWorkInteraction, the caller supplies the icons here; only the tooltip key is
    /// the same.
    /// </summary>
    public void SetResumeDismantlingInteraction(InteractiveButtonIconPaths iconPaths)
    {
        _isExpandingActive = false;

        if (_frontButton != null)
        {
            _frontButton.SetButtonSprites(iconPaths);
            _frontButton.InitTooltip("GuiInterruptedWork");
        }

        SetArrows();
    }

    public void StopResumeWorkInteraction()
    {
        _isExpandingActive = true;

        if (_frontButton != null)
        {
            _frontButton.SetButtonBasedOnComponentData();
            var data = StaticTagFinder.IODatabase.GetBuildingData(_interactiveObjects[0].Building.BuildingId);
            _frontButton.InitTooltip(data.Name);
        }

        SetArrows();
    }

    public void SetGateDefenseInteraction()
    {
        _isExpandingActive = false;

        if (_frontButton != null)
        {
            _frontButton.SetGateDefenseInteraction();
        }

        SetArrows();
    }

    /// <summary>
    /// Lets the front button leave gate defense itself, then resets the tooltip to the building's
    /// name.
    /// </summary>
    public void StopGateDefenseInteraction()
    {
        _isExpandingActive = true;

        if (_frontButton != null)
        {
            _frontButton.StopGateDefenseInteraction();
            var data = StaticTagFinder.IODatabase.GetBuildingData(_interactiveObjects[0].Building.BuildingId);
            _frontButton.InitTooltip(data.Name);
        }

        SetArrows();
    }

    public void StopProgressAnimation()
    {
        _isExpandingActive = true;

        if (_frontButton != null)
        {
            _frontButton.StopProgressAnimation();
        }

        SetArrows();
    }

    public UiInteractionButton GetFrontButton()
    {
        return _frontButton;
    }

    /// <summary>
    /// Stopping all coroutines cancels a collapse that is still running. A new expand starts only
    /// when expanding is allowed and the object is active, because Unity cannot start a coroutine
    /// on an inactive object.
    /// </summary>
    public void ExpandButtons()
    {
        StopAllCoroutines();

        if (_isExpandingActive && gameObject.activeSelf)
        {
            SetAllButtonsBackgroundPanelActiveIfCanBeExpanded(true);
            _expandingCoroutine = StartCoroutine(ButtonsExpanding());
        }
    }

    /// <summary>
    /// Hides any open item tooltip first, then cancels running animation and collapses only if the
    /// object is active.
    /// </summary>
    public void CollapseButtons()
    {
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
        StopAllCoroutines();
        if (gameObject.activeSelf)
        {
            _collapsingCoroutine = StartCoroutine(ButtonsCollapsing());
        }
    }

    /// <summary>
    /// Unlike SetCollapsedState, this only resets spacing; the arrows, the _isExpanded flag and the
    /// button backgrounds are left as they are.
    /// </summary>
    public void TryCollapseButtons()
    {
        if (_isExpanded)
        {
            LeftHorizontalLayout.spacing = -60;
            RightHorizontalLayout.spacing = -60;
        }
    }

    /// <summary>
    /// An arrow shows only when expanding is allowed and its side holds at least one button.
    /// </summary>
    public void SetArrows()
    {
        LeftArrow.gameObject.SetActive(_isExpandingActive && HaveAnyLeftButton());
        RightArrow.gameObject.SetActive(_isExpandingActive && HaveAnyRightButton());
    }

    public bool HaveAnyRightButton()
    {
        for (int i = 0; i < _allButtons.Count; i++)
        {
            var btn = _allButtons[i];
            if (IsRightButton(btn))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike the right-side check, buttons flagged IsHiddenForExpanding do not count here.
    /// </summary>
    public bool HaveAnyLeftButton()
    {
        for (int i = 0; i < _allButtons.Count; i++)
        {
            var btn = _allButtons[i];
            if (IsLeftButton(btn) && !btn.IsHiddenForExpanding)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The side is decided by the direct parent, so eating buttons in EatingButtonHolders count as
    /// neither left nor right.
    /// </summary>
    public bool IsRightButton(UiInteractionButton uiButton)
    {
        return uiButton.transform.parent.GetInstanceID() == RightButtonsHolder.GetInstanceID();
    }

    public bool IsLeftButton(UiInteractionButton uiButton)
    {
        return uiButton.transform.parent.GetInstanceID() == LeftButtonsHolder.GetInstanceID();
    }

    #region animation

    /// <summary>
    /// After the shared delay, the left spacing grows and the right spacing shrinks by 12 per
    /// frame. From the collapsed -60/-60 it takes five frames to reach 0/-120, where the right
    /// condition fails and the loop stops.
    /// </summary>
    IEnumerator ButtonsExpanding()
    {
        yield return _animationDelay;

        while (LeftHorizontalLayout.spacing <= 0 && RightHorizontalLayout.spacing > -120)
        {
            yield return new WaitForEndOfFrame();
            LeftHorizontalLayout.spacing += 1 * _animationSpeed;
            RightHorizontalLayout.spacing -= 1 * _animationSpeed;
        }

        // The values are pinned afterwards in case a different starting spacing overshot the
        // targets.
        LeftHorizontalLayout.spacing = 0;
        RightHorizontalLayout.spacing = -120;

        LeftArrow.anchoredPosition = new Vector2(0, LeftArrow.anchoredPosition.y);
        RightArrow.anchoredPosition = new Vector2(0, RightArrow.anchoredPosition.y);
        _isExpanded = true;
        _expandingCoroutine = null;
    }

    /// <summary>
    /// From the expanded 0/-120, five frames reach -60/-60, which still passes the checks, so a
    /// sixth frame gives -72/-48 before the loop stops and SetCollapsedState resets both to -60.
    /// </summary>
    IEnumerator ButtonsCollapsing()
    {
        yield return _animationDelay;

        while (LeftHorizontalLayout.spacing >= -60 && RightHorizontalLayout.spacing <= -60)
        {
            yield return new WaitForEndOfFrame();
            LeftHorizontalLayout.spacing -= 1 * _animationSpeed;
            RightHorizontalLayout.spacing += 1 * _animationSpeed;
        }

        SetCollapsedState();
    }

    /// <summary>
    /// Handler for the window-opened event; the parameter is unused and the collapse is instant,
    /// with no animation.
    /// </summary>
    private void TryCollapseButtons(Elvivia.Windows.UiBaseWindow window)
    {
        InstantCollapseButtons();
    }

    /// <summary>
    /// Skipped when there are no side buttons, so a running animation is left alone in that case.
    /// </summary>
    public void InstantCollapseButtons()
    {
        var haveAnyButton = HaveAnyLeftButton() || HaveAnyRightButton();
        if (haveAnyButton)
        {
            StopAllCoroutines();
            SetCollapsedState();
        }
    }

    /// <summary>
    /// The final collapsed layout shared by the animated and instant paths: both spacings at -60,
    /// arrows pushed out by the offset, and all button backgrounds off.
    /// </summary>
    private void SetCollapsedState()
    {
        LeftHorizontalLayout.spacing = -60;
        RightHorizontalLayout.spacing = -60;

        LeftArrow.anchoredPosition = new Vector2(-_expandedArrowOffset, LeftArrow.anchoredPosition.y);
        RightArrow.anchoredPosition = new Vector2(_expandedArrowOffset, RightArrow.anchoredPosition.y);
        _isExpanded = false;

        SetAllButtonsBackgroundPanelActiveIfCanBeExpanded(false);
        
        _collapsingCoroutine = null;
        _expandingCoroutine = null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CollapseButtons();
    }

    /// <summary>
    /// Returns the live list itself, so changes made by the caller affect the panel.
    /// </summary>
    public List<UiInteractionButton> GetAllButtons()
    {
        return _allButtons;
    }

    /// <summary>
    /// The backgrounds are turned on only when there is at least one side button to reveal, and
    /// turning them off is always applied.
    /// </summary>
    private void SetAllButtonsBackgroundPanelActiveIfCanBeExpanded(bool state)
    {
        var haveAnyButton = HaveAnyLeftButton() || HaveAnyRightButton();
        if (haveAnyButton && state)
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                _allButtons[i].SetInteractionPanelBackgroundActive(true);
            }
        }
        else if(!state)
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                _allButtons[i].SetInteractionPanelBackgroundActive(false);
            }
        }
    }
    #endregion
}
