/*
 * Acts as the scene's UI hub on the canvas tagged MainCanvas, reached through the lazily resolved
 * static Instance. It holds the holder transforms, prefabs and controller references that other
 * code uses. Its factory methods instantiate world-following buttons, enemy UI, repair buttons and
 * interaction panels under those holders. Some of these are recorded in dictionaries keyed by an
 * int id, so the matching Destroy or Unregister method can find and remove them later. It also
 * switches the building UI mode, the pause backgrounds and the parent of the weather time wheel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class UiManager : MonoBehaviour
{
    public bool ShowDebugInEditor = false;
    /// <summary>
    /// Cache filled on first successful access to Instance.
    /// </summary>
    private static UiManager _instance;
    
    public UiGameType UiGameType;
    
    public GameObject PauseBackgroundOverEquipment;
    public GameObject PauseBackgroundUnderEquipment;
    public GameObject PauseBackgroundBetweenInventories;
    public GameObject PauseBlackout;
    public Button MenuButton;
    public Canvas Canvas;
    public CanvasGroup GameUiCanvasGroup;
    public GameObject MainGameUiHolder;
    public UiBuildingMode BuildingUiHolder;

    [HeaderAttribute("Holders")]
    [Space(10)]
    public GameObject UiCharactersProgressBarsHolder;
    public GameObject ObjectButtonsHolder;
	public Transform CraftCollectiblesHolder;
    public GameObject InteractiveObjectHolder;
    public Transform PileObjectsUIHolder;
    public GameObject AnimalButtonsHolder;
    public Transform BuildingHealthBarsHolder;
    public Transform EnemyUiHolder;
    public Transform CharacterCardsHolder;
    public Transform CharacterInteractionButtonsHolder;
    public Transform CharacterMiniaturesHolder;
    public Transform TimeWheelDayHolder;
    public Transform TimeWheelNightHolder;

    public Transform SpeechBubblesHolder;
    
    

    #region Prefabs

    [HeaderAttribute("Prefabs")]
    [Space(10)]
    public UiBuildingProgressBar UiBuildingProgressBar;
    public UiSendToBastion UiSendToBastionPrefab;
    public UiInteractionPanel UiInteractionPanelPrefab;
    public UiBaseInteractiveObject UiPileButtonPrefab;
    public UiBaseInteractiveObject PassiveCraftingButtonPrefab;
    public UiAnimalHungerIndicator UiAnimalHungerIndicator;
    public UiEnemy UiEnemyPrefb;
    public UiPassiveCraftingProgressBar PassiveCraftingProgressBarPrefab;
    public UiRepair UiRepairPrefab;
    public Button BackToEditorButtonPrefab;
    public UiAnimalStatus UiAnimalStatus;

    #endregion

    [HeaderAttribute("Inventory slots and graphics")]
    [Space(10)]
    public EquipmentSlot EquipmentSlotPrefab;

    #region References

    [HeaderAttribute("References to controllers")]
    [Space(10)]
    public UiItemToolTip UiItemToolTip;
    public UiTooltipAnimal UiTooltipAnimal;
    public UiItemContextMenu UiItemContextMenu;
    public UiTransferItemsContextMenu UiTransferItemsContextMenu;
    public UiAnimalRoomContextMenu UiAnimalRoomContextMenu;
    public UiCharacterPanel UiCharacterPanel;
    public UiDebug UiDebug;
    public UiEndGame UiEndGame;

    public GameObject CharacterInventoryPanel;
    public UiCharacterInventory UiCharacterInventory;
    

    public UiMap UiMap;

    #endregion

    #region registers

    /// <summary>
    /// Registries keyed by an int id. Dictionary.Add throws on a duplicate key, so each id can be
    /// registered only once until it is removed.
    /// </summary>
    private Dictionary<int, UiBaseInteractiveObject> _registeredUiCollectibles = new Dictionary<int, UiBaseInteractiveObject>();
    private Dictionary<int, UiBaseInteractiveObject> _registredUiObjects = new Dictionary<int, UiBaseInteractiveObject>();
    private Dictionary<int, UiBaseInteractiveObject> _registredUiGuards = new Dictionary<int, UiBaseInteractiveObject>();
    private Dictionary<int, UiEnemy> _registredUiEnemies = new Dictionary<int, UiEnemy>();
    private Dictionary<int, UiInteractionPanel> _registredInteractionPanels = new Dictionary<int, UiInteractionPanel>();

    #endregion

    /// <summary>
    /// Finds the object tagged MainCanvas and takes its UiManager. It returns null if that object
    /// or component is missing, and tries the lookup again on every access until it succeeds.
    /// </summary>
    public static UiManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = GameObject.FindWithTag("MainCanvas");
                if (go != null)
                {
                    _instance = go.GetComponent<UiManager>();
                }
            }

            return _instance;
        }
    }

    #region UI switch
    /// <summary>
    /// The tooltip is hidden before switching. Only BuildingUi enables the building holder; every
    /// other UI type disables it.
    /// </summary>
    public void SwitchUi(UiGameType uiGameType)
    {
        StaticTagFinder.TooltipManager.HideTooltip();
        
        UiGameType = uiGameType;
        Debug.LogFormat("UI switched to {0}", UiGameType);
        if (UiGameType == UiGameType.BuildingUi)
        {
            BuildingUiHolder.Enable();
        }
        else
        {
            BuildingUiHolder.Disable();
        }
    }
    #endregion

    public EquipmentSlot CreateEquipmentSlot(Transform parent)
    {
        EquipmentSlot newInventoryItem =
            Instantiate(EquipmentSlotPrefab, parent);
        // A new slot is active only if the game mode is Scavenge at the moment it is created.
        newInventoryItem.gameObject.SetActive(StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge));

        return newInventoryItem;
    }

    public void HidePauseBackground()
    {
        PauseBackgroundOverEquipment.SetActive(false);
        PauseBackgroundUnderEquipment.SetActive(false);
        PauseBackgroundBetweenInventories.SetActive(false);
    }

    public void SetTimeWheelVisbility(bool isItDay)
    {
        // Moves the weather UI between the day and night holders. Passing false keeps its local
        // position and scale instead of its world placement.
        StaticTagFinder.GlobalEventController.UiWeather.transform.SetParent(isItDay ? TimeWheelDayHolder : TimeWheelNightHolder, false);
    }


    public void ShowPauseBackgroundUnderEquipment()
    {
        PauseBackgroundUnderEquipment.SetActive(true);
    }

    public void ShowPauseBackgroundOverHudAndEquipment()
    {
        PauseBackgroundOverEquipment.SetActive(true);
    }

    public void ShowPauseBackgroundBetweenInventories()
    {
        PauseBackgroundBetweenInventories.SetActive(true);
    }

    #region Building UI

    public void RegisterUiObject(UiBaseInteractiveObject uiButton, int instanceId)
    {
        // Throws if the id is already registered; DestroyUiCraftingButton is the path that removes
        // an entry.
        _registredUiObjects.Add(instanceId, uiButton);
    }

    public UiInteractionPanel InstantiateInteractionPanel()
    {
        var instance = Instantiate(UiInteractionPanelPrefab, ObjectButtonsHolder.transform);
        // Keyed by the panel's own Unity instance id, so UnregisterInteractionPanel must be given
        // instance.GetInstanceID().
        _registredInteractionPanels.Add(instance.GetInstanceID(), instance);

        return instance;
    }
    
    public void InitBackToEditorButton()
    {
        Button backToEditorButton =  Instantiate(BackToEditorButtonPrefab, this.transform);

        backToEditorButton.onClick.AddListener(delegate { SiegeEditorMainController.BackToEditorFromPlayMode(); });
    }

    public void UnregisterInteractionPanel(int instanceId)
    {
        // Ids that are not registered are ignored.
        if( _registredInteractionPanels.ContainsKey(instanceId) )
        {
            _registredInteractionPanels.Remove(instanceId);
        }
    }

    public void ForceHideAllInteractionPanels()
    {
        foreach( var panel in _registredInteractionPanels )
        {
            panel.Value.TryCollapseButtons();
        }
    }



    /// <summary>
    /// Uses the default pile-button prefab unless a prefab is passed in. The button is initialized,
    /// registered under instanceId (a duplicate id throws), and removed again by
    /// DestroyUiCollectibleButton.
    /// </summary>
    public UiBaseInteractiveObject CreateUiCollectibleButton(int instanceId, UnityEngine.Events.UnityAction actionOnClick, Transform objectToFollow, 
        Transform holder, IInteractiveObject interactiveObject, UiBaseInteractiveObject prefab = null, string buttonText = null)
    {
        UiBaseInteractiveObject uiPileButton = null;
        if( prefab == null )
        {
            uiPileButton = Instantiate(UiPileButtonPrefab, Vector3.zero, Quaternion.identity, holder);
        }
        else
        {
            uiPileButton = Instantiate(prefab, Vector3.zero, Quaternion.identity, holder);
        }
        uiPileButton.Initialize(actionOnClick, objectToFollow, interactiveObject, buttonText);

        // Instantiating with a parent keeps the world transform, so the holder's scale can alter
        // the local scale; resetting it restores the prefab's own size.
        uiPileButton.transform.localScale = Vector3.one;

        _registeredUiCollectibles.Add(instanceId, uiPileButton);

        return uiPileButton;
    }

    public UiSendToBastion CreateUiSendToBastion(BastionBox bastionBox)
    {
        // The bastion UI is not recorded in any registry; only the caller holds a reference to it.
        var uiSendToBastion = Instantiate(UiSendToBastionPrefab, ObjectButtonsHolder.transform);

        UnityEngine.Events.UnityAction uiSendToBastionAction = delegate { bastionBox.SendButtonClick(); };
        uiSendToBastion.SetMainButtonAction(uiSendToBastionAction);

        UnityEngine.Events.UnityAction uiSendToBastionCancelAction = delegate { bastionBox.BreakSendingAndStopAllCharacters(); };
        uiSendToBastion.SetCancelButtonAction(uiSendToBastionCancelAction);

        // Passes the box's method as a delegate, so the UI can fetch the button position from the
        // box when it needs it.
        uiSendToBastion.AttachToInteractiveObject(bastionBox.GetButtonPlaceAndSetIfNeeded);
        
        return uiSendToBastion;
    }

    /// <summary>
    /// Uses the default repair prefab unless one is passed in, and does not record the button in
    /// any registry.
    /// </summary>
    public UiRepair CreateUiRepair(int instanceId, RepairObject repairObject, UiRepair prefab = null)
    {
        UiRepair newRepairButton = null;
        if (prefab == null)
        {
            newRepairButton = Instantiate(UiRepairPrefab);
        }
        else
        {
            newRepairButton = Instantiate(prefab);
        }

        newRepairButton.Init(repairObject);
        
        newRepairButton.transform.rotation = Quaternion.identity;
        // SetParent keeps the world position here, so the scale is reset to one afterwards to undo
        // any scaling from the holder.
        newRepairButton.transform.SetParent(ObjectButtonsHolder.transform);
        newRepairButton.transform.localScale = Vector3.one;
        

        return newRepairButton;
    }

    public UiEnemy CreateUiEnemy(int instanceId, AiDie aiDie)
    {
        // The enemy UI is registered under instanceId and removed by DestroyUiEnemy.
        UiEnemy newEnemyUi = Instantiate(UiEnemyPrefb);
        newEnemyUi.Initialize(aiDie);

        newEnemyUi.transform.rotation = Quaternion.identity;
        newEnemyUi.transform.SetParent(EnemyUiHolder);
        newEnemyUi.transform.localScale = Vector3.one;

        _registredUiEnemies.Add(instanceId, newEnemyUi);

        return newEnemyUi;
    }

	public UiPassiveCraftingProgressBar CreateUiPassiveCraftingProgressBar(int instanceId, Transform objectToFollow, IInteractiveObject interactiveObject)
	{
		// Spawned at the followed object's world position, under the object-buttons holder.
		UiPassiveCraftingProgressBar newCraftingProgressBar = Instantiate (PassiveCraftingProgressBarPrefab, objectToFollow.position, Quaternion.identity, ObjectButtonsHolder.transform);
		newCraftingProgressBar.Init (interactiveObject, objectToFollow);

		return newCraftingProgressBar;
	}

    public void DestroyUiCollectibleButton(int instanceId)
    {
        UiBaseInteractiveObject uiPileButton = null;
        // Does nothing for an unknown id. Otherwise it destroys the GameObject and removes the
        // entry, so a second call with the same id is a no-op.
        if( _registeredUiCollectibles.TryGetValue(instanceId, out uiPileButton) )
        {
            Destroy(uiPileButton.gameObject);
            _registeredUiCollectibles.Remove(instanceId);
        }
    }

    public void DestroyUiCraftingButton(int instanceId)
    {
        UiBaseInteractiveObject out_uiCraftingButton = null;
        if (_registredUiObjects.TryGetValue(instanceId, out out_uiCraftingButton))
        {
            Destroy(out_uiCraftingButton.gameObject);
            _registredUiObjects.Remove(instanceId);
        }
    }

    public void DestroyUiEnemy(int instanceId)
    {
        UiEnemy out_uiEnemy = null;

        if( _registredUiEnemies.TryGetValue(instanceId, out out_uiEnemy) )
        {
            Destroy(out_uiEnemy.gameObject);
            _registredUiEnemies.Remove(instanceId);
        }
    }

    #endregion

    #region Inventory
    public void InventoryAndCharacterPanelSetActive(bool state)
    {
        // The character panel and the inventory panel are always shown or hidden together.
        UiCharacterPanel.CharacterPanelSetActive(state);
        CharacterInventoryPanel.SetActive(state);
    }

    #endregion
}
