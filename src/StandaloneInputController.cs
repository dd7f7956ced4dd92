/*
 * On each load-balancer tick, reads the mouse pointer data from the input module and publishes
 * which kind of UI element the pointer is over, through static fields on InventorySlot and
 * CommonInventorySlot. The hovered object's tag selects one of five branches that set those flags.
 * When there is no pointer data or no hovered object, the flags keep their previous values.
 * Registration happens in Start and removal in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StandaloneInputController : MonoBehaviour, ILoadBalancerTick
{
    /// <summary>
    /// -1 is the pointer id that Unity's pointer input modules use for the left mouse button.
    /// </summary>
    private readonly int PointerId = -1;

    public CustomStandaloneInputModule InputModule;

    private PointerEventData pointerData;

    private int _loadBalancerId;

    #region UnityMethods
    
    private void Start()
    {
        AddLoadBalancerTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    

    #endregion
    

    public PointerEventData GetPointerData()
    {
        return InputModule.GetData(PointerId);
    }

    public void UpdateTick()
    {
        pointerData = InputModule.GetData(PointerId);

        if (pointerData != null && pointerData.pointerEnter != null)
        {
            GameObject go = pointerData.pointerEnter;

            if (go.CompareTag("UiInventorySlot"))
            {
                // Unlike every other branch, an inventory-slot hover leaves MouseOnInventory and
                // MouseOnCommonInventorySlot as they were.
                InventorySlot.IsMouseOnEquipmentSlot = false;

                InventorySlot.IsMouseOnSlot = true;
                InventorySlot.IsMouseOnCharacterPortrait = false;
            }
            else if (go.CompareTag("UiEquipmentSlot"))
            {
                InventorySlot.IsMouseOnEquipmentSlot = true;


                InventorySlot.MouseOnInventory = null;
                InventorySlot.IsMouseOnSlot = false;
                InventorySlot.IsMouseOnCharacterPortrait = false;

                CommonInventorySlot.MouseOnCommonInventorySlot = null;
            }
            else if (go.CompareTag("UiCommonInventory"))
            {
                // This branch clears the same flags as the fallback branch, so the common
                // inventory area counts as no slot.
                InventorySlot.IsMouseOnEquipmentSlot = false;

                InventorySlot.MouseOnInventory = null;
                InventorySlot.IsMouseOnSlot = false;
                InventorySlot.IsMouseOnCharacterPortrait = false;

                CommonInventorySlot.MouseOnCommonInventorySlot = null;
            }
            else if (go.CompareTag("CharacterPortrait"))
            {
                InventorySlot.IsMouseOnEquipmentSlot = false;

                InventorySlot.MouseOnInventory = null;
                InventorySlot.IsMouseOnSlot = false;
                InventorySlot.IsMouseOnCharacterPortrait = true;

                CommonInventorySlot.MouseOnCommonInventorySlot = null;
            }
            else
            {
                InventorySlot.IsMouseOnEquipmentSlot = false;

                InventorySlot.MouseOnInventory = null;
                InventorySlot.IsMouseOnSlot = false;
                InventorySlot.IsMouseOnCharacterPortrait = false;
                CommonInventorySlot.MouseOnCommonInventorySlot = null;
            }
        }
    }

    public void RemoveLoadBalancerTick()
    {
        // Unregistering is skipped when no load balancer is available.
        if (StaticTagFinder.LoadBalancer != null)
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
