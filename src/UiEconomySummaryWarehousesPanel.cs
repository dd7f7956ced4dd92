/*
 * Builds the warehouses tab by creating one warehouse block per entry in the manager's warehouse
 * map, in the map's enumeration order.
 */
using UnityEngine;


public class UiEconomySummaryWarehousesPanel : MonoBehaviour
{
    public UiEconomySummarySingleWarehouse UiEconomySummarySingleWarehouseRef;
    public Transform WarehousesHolder;

    private EconomySummaryManager _manager;

    public void Init(EconomySummaryManager manager)
    {
        _manager = manager;
        foreach (var warehouse in manager.WarehousesWithWorkstationAndRecipes)
        {
            Instantiate(UiEconomySummarySingleWarehouseRef, WarehousesHolder).Init(warehouse.Value);
        }
    }
}
