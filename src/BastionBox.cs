/*
 * Drives the box that sends gathered items to the bastion. It registers with the load balancer,
 * whose UpdateTick runs ObjectLoop. While a character interacts, Progress climbs to 5; the send
 * sequence then moves BeforeSendInventory into Inventory, reports and applies the items, returns
 * what is left, and ends the sending. UnlockSendingAction and BreakSending switch
 * SendingAvailable, which decides whether the send UI is active and whether the interaction button
 * may show. InitData must run before those calls, because it creates the send UI they refresh.
 */
using System;
using System.Collections.Generic;
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class BastionBox : PileObject, ILoadBalancerTick
{
    /// <summary>
    /// Staging inventory that holds items between sends and also receives items returned from
    /// battles.
    /// </summary>
    public Inventory BeforeSendInventory;

    private UiSendToBastion _uiSend;
    private int _loadBalancerId;

    public bool SendingAvailable { get; private set; }
    /// <summary>
    /// The UI receives progress divided by 5 as a 0 to 1 fraction; for example, 2.5 shows as 0.5.
    /// Setting this needs _uiSend to exist.
    /// </summary>
    public override float Progress { get { return progress_; } set { progress_ = value; _uiSend.SetProgress(progress_ / 5); } }

    private UiInventoryWindow _uiBoxWindow => StaticTagFinder.WindowsManager.UiWindowBastionBox;
    private float progress_;

    protected override void Start()
    {
        // Skips a second initialisation and does nothing in the siege editor.
        if (_initialized || SiegeEditorMainController.IsEditor) return;

        AddLoadBalancerTick();

        _workType = WorkType.Gathering;
        // Falls back to an Inventory on the same GameObject after logging an error.
        if (Inventory == null)
        {
            Debug.LogError("bastion box " + name + "nie ma wpiętego inventory", this);
            Inventory = GetComponent<Inventory>();
        }
        TryInitInteractionPanel();

        if (WorkPoint == null) WorkPoint = transform;
        if (ButtonPlace == null) ButtonPlace = transform;

        _initialized = true;
    }

    protected override void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor) return;

        base.OnDestroy();

        RemoveLoadBalancerTick();
    }

    public void SendButtonClick()
    {
        SendSelectedCharacterToWork();
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        // An interaction starts only when none is running and sending has been unlocked.
        if (!_interacting && SendingAvailable)
        {
            TryStopButtonGlow();
            _characterAction = characterAction;

            SetInteractingState(true);
            SetInteractionVisibilityState(false);
            characterAction.MecanimController.SetActivityStateWithActionType(CharacterInterruptableActivityType.DefaultInteraction, CharacterStateType.Interruptable);
            characterAction.Character.CallOnCharacterStateChanged();
            return true;
        }
        return false;
    }

    void ObjectLoop()
    {
        if (_interacting)
        {
            // Grows by Time.deltaTime on each tick and is clamped to the range 0 to 5.
            Progress = Mathf.Clamp(Progress + Time.deltaTime, 0, 5);

            if (Progress >= 5)
            {
                // The send happens once, at 5. BreakSending then locks sending until
                // UnlockSendingAction sets Progress back to 0.
                TakeItemsAndInitSendToBastionSequence();
                BreakSending();
                Debug.Log("todo: send items");
            }
        }
    }

    private void TakeItemsAndInitSendToBastionSequence()
    {
        // Moving staged items in first makes Inventory hold everything to send, so the snapshot
        // below covers them all.
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(startInventory: BeforeSendInventory, targetInventory: Inventory, characterAction: null, dropExcessItems: false);
        var items = new List<ItemInfo>();

        for (int i = 0; i < Inventory.Items.Count; i++)
        {
            // Id and amount are copied into new ItemInfo objects, so the reported list holds its
            // own objects.
            items.Add(new ItemInfo
            {
                Id = Inventory.Items[i].Id,
                Amount = Inventory.Items[i].Amount
            });
        }
        StaticTagFinder.BastionManager.AddItemsSentToday(items);
        
        StaticTagFinder.BastionManager.ApplyBastionBox(true, false);
        // Whatever ApplyBastionBox leaves in Inventory goes back to staging.
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(startInventory: Inventory, targetInventory: BeforeSendInventory, characterAction: null, dropExcessItems: false);
    }

    private void OpenBox()
    {
        SetInteractingState(false);
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.NotificationClips[3]);
        StaticTagFinder.BastionManager.OpenBastionPanel();
    }

    private void SetInteractingState(bool state)
    {
        _interacting = state;
        // The main send button is active only while nobody interacts.
        _uiSend.SetMainButtonActiveState(!state);
    }

    public void InitData(BastionBoxData data, InteractiveButtonIconPaths iconPaths)
    {
        AlreadyLooted = true;
        InteractiveData = data;

        // Outside the editor, the box registers itself as the manager's BastionBox. Triggered data
        // registers the object at once; otherwise the data's start flags decide whether the button
        // and model stay hidden.
        if (!SiegeEditorMainController.IsEditor)
        {
            StaticTagFinder.InteractiveObjectManager.BastionBox = this;
            StaticTagFinder.TodoManager.InitBastionBox();
            TryInitInteractionPanel();
            _uiInteractionPanel.SetButtonSpritesForMainButton(iconPaths);

            if (data.IsTriggered)
                RegisterObject();
            else
            {
                _isButtonHiddenByNode = !InteractiveData.ShowButtonAtStart;
                _isModelHiddenByNode = !InteractiveData.ShowModelAtStart;
            }

            if (InteractiveData.ShowButtonAtStart)
                SetButtonFlash();

            // The model, or this GameObject when no model is set, follows ShowModelAtStart.
            GameObject go = (Model != null) ? Model : gameObject;
            go.SetActive(InteractiveData.ShowModelAtStart);

            _isVisible = !_isButtonHiddenByNode;
            MadeOnInteractionVisibilityStateChange();
        }

        // The send UI is created in the editor as well.
        InitSendToBastionUi();
    }

    private void InitSendToBastionUi()
    {
        // The UI is created once; later calls only refresh it.
        if (_uiSend == null)
        {
            _uiSend = UiManager.Instance.CreateUiSendToBastion(bastionBox: this);
        }

        RefreshUiOnSendingAvailabilityChanged();
    }

    public void UnlockSendingAction()
    {
        // Progress resets to 0 before sending opens, so the next send needs the full 5.
        Progress = 0;

        SendingAvailable = true;

        RefreshUiOnSendingAvailabilityChanged();
    }

    public void BreakSendingAndStopAllCharacters()
    {
        BreakSending();

        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            Character character = playableCharacters[i];

            // Only characters targeting this box stop working.
            if (character.Action.TargetInteractive == this)
            {
                character.Action.BreakWork();
            }
        }
    }

    public void BreakSending()
    {
        SendingAvailable = false;

        // Re-enables the bastion panel button each time sending is broken.
        StaticTagFinder.BastionManager.UiWindow.SetBastionPanelButtonInteractable(true);

        RefreshUiOnSendingAvailabilityChanged();
        BreakWork();
    }

    private void RefreshUiOnSendingAvailabilityChanged()
    {
        _uiSend.gameObject.SetActive(SendingAvailable);
        SetInteractionVisibilityState(true);
    }

    public override void BreakWork(CharacterAction characterAction)
    {
        // Calls from any character other than the one that started the interaction are ignored;
        // the box window is closed if it is open.
        if (_characterAction == characterAction)
        {
            SetInteractionVisibilityState(true);
            SetInteractingState(false);
            _characterAction = null;

            if (_uiBoxWindow.IsWindowOpen())
            {
                _uiBoxWindow.CloseWindow();
            }
        }
    }

    public override void SetInteractionVisibilityState(bool state)
    {
        // The button shows only when all of these hold: no interaction, showing is requested, it
        // is not hidden by the node, the bastion is unlocked and sending is not available. Any
        // other case hides it.
        if(_interacting == false
                  && state
                  && !_isButtonHiddenByNode
                  && BastionManager.IsBastionUnlocked
                  && SendingAvailable == false) state = true;
        else state = false;

        // The change callback runs only when visibility actually changes.
        if (state != _isVisible)
        {
            _isVisible = state;
            MadeOnInteractionVisibilityStateChange();
        }
    }

    public void RemoveLoadBalancerTick()
    {
        // Skipped when the load balancer no longer exists.
        if (StaticTagFinder.LoadBalancer != null)
        {
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
        }
    }

    public void AddLoadBalancerTick()
    {
        // The returned id is kept for GetId and for unregistering.
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

    public void UpdateTick()
    {
        ObjectLoop();
    }
}
