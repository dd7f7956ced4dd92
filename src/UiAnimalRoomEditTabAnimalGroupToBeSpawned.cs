/*
 * A single row for an animal group in the animal room tab. It holds a dropdown of records and a
 * remove button, and it raises OnAnimalInfoChanged with this row whenever the dropdown selection
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiAnimalRoomEditTabAnimalGroupToBeSpawned : MonoBehaviour
{
    public UiEditorIntDropdown AnimalToBeSpawnedDropdown;
    public Button RemoveButton;

    public event Action<UiAnimalRoomEditTabAnimalGroupToBeSpawned> OnAnimalInfoChanged;

    /// <summary>
    /// Reads the dropdown's current selection, so it always matches the id shown in the row.
    /// </summary>
    public int AnimalId { get { return AnimalToBeSpawnedDropdown.SelectedId; } }
    private UiAnimalRoomEditTab _root;


    public void Setup(Dictionary<int, string> recordsWithDescriptions, int id, UiAnimalRoomEditTab root)
    {
        AnimalToBeSpawnedDropdown.Setup(recordsWithDescriptions, id);
        // Each call to Setup adds another subscription to OnElementSelected.
        AnimalToBeSpawnedDropdown.OnElementSelected += OnElementSelected;
        RemoveButton.onClick.RemoveAllListeners();
        RemoveButton.onClick.AddListener(RequestRemove);
        _root = root;
    }

    private void RequestRemove()
    {

    }

    private void OnElementSelected(int id)
    {
        InvokeOnAnimalInfoChanged();
    }

    private void InvokeOnAnimalInfoChanged()
    {
        // Skips raising the event when nothing is subscribed.
        if (OnAnimalInfoChanged != null)
        {
            OnAnimalInfoChanged(this);
        }
    }
}
