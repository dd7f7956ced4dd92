/*
 * One warehouse block. Its title is the translated building name followed by its tier in Roman
 * numerals, and each building under the warehouse gets a workshop entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummarySingleWarehouse : MonoBehaviour
{
    public TextMeshProUGUI WarehouseName;
    public Transform WorkshopsHolder;
    public UiEconomySummaryWarehousesSingleWorkshop UiEconomySummaryWarehousesSingleWorkshopRef;

    public void Init(WarehouseWithBuildings warehouse)
    {
        gameObject.SetActive(true);
        WarehouseName.text = LanguageManager.Translate(warehouse.WorkstationBuilding.Name) + " " + UiEconomySummaryWarehousesSingleRecipe.ToRoman((int)warehouse.WorkstationBuilding.Tier);
        for (int i = 0; i < warehouse.Buildings.Count; i++)
        {
            // Buildings without recipes are left out.
            if(warehouse.Buildings[i].Recipes.Count > 0)
            {
                Instantiate(UiEconomySummaryWarehousesSingleWorkshopRef, WorkshopsHolder).Init(warehouse.Buildings[i]);
            }
        }
    }
}
