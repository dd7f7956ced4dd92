/*
 * Builds one horizontal row of building slots for the workstation window. Init stores the row's
 * buildings and controller, then InitSlots destroys any previous slots and instantiates a fresh
 * one per building. A building gets the disabled prefab and InitDisabled when it comes from an
 * upgrade, is flagged disabled, or is blocked in demo while PetsManager.IsPtakiOrSsaki holds.
 * Otherwise the slot gets the normal prefab and Init with the number of that building already in
 * the castle. The row hides itself when it has no buildings.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiBuildingRow : MonoBehaviour
{
    public UiBuildingSlot UiBuildingSlotPrefab;
    public UiBuildingSlot UiDisabledBuildingSlotPrefab;
    public RectTransform SlotsHolder;

    UiWindowWorkstation _controller;

    List<WorkshopBuildingData> _buildingsInRow;

    public void Init(List<WorkshopBuildingData> buildingsInRow, UiWindowWorkstation controller) {
        _controller = controller;
        _buildingsInRow = buildingsInRow;
        InitSlots();

        gameObject.SetActive(buildingsInRow.Count > 0 ? true : false);
    }

    /// <summary>
    /// Creates UiBuildingSlots and assigns WorkshopBuildingData.
    /// </summary>
    private void InitSlots() {
        //Destroy old bulding slots
        if (UiBuildingSlots != null) {
            // Destroy is deferred to the end of the frame, so old slots remain under SlotsHolder
            // until then.
            for (int i = 0; i < UiBuildingSlots.Count; i++) {
                Destroy(UiBuildingSlots[i].gameObject);
            }
        }

        // The list is recreated empty, so slot i in the loop below is always the one just added
        // for building i.
        UiBuildingSlots = new List<UiBuildingSlot>();
        
        //Instantiate new building slots
        for (int i = 0; i < _buildingsInRow.Count; i++) {
            bool disabledFromUpgrade = _buildingsInRow[i].IsFromUpgrade;
            bool disabledFromPets = _buildingsInRow[i].IsDisabled || (PetsManager.IsPtakiOrSsaki && StaticTagFinder.IODatabase.GetBuildingData(_buildingsInRow[i].Id).BlockInDemo);
            UiBuildingSlot newSlot = Instantiate(disabledFromUpgrade || disabledFromPets ? UiDisabledBuildingSlotPrefab : UiBuildingSlotPrefab, SlotsHolder);

            UiBuildingSlots.Add(newSlot);

            // Computed for every building but only passed on to enabled slots; disabled slots show
            // no count.
            int buildingCount = StaticTagFinder.InteractiveObjectManager.GetNumberOfBuildingsInCastle(_buildingsInRow[i].Id, true);

            if (disabledFromUpgrade || disabledFromPets) {
                UiBuildingSlots[i].InitDisabled(_buildingsInRow[i], _controller);
            } else {
                UiBuildingSlots[i].Init(_buildingsInRow[i], buildingCount, _controller);
            }
            
        }
    }

    public List<UiBuildingSlot> UiBuildingSlots {
        get; private set;
    }
}
