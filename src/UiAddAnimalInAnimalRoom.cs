/*
 * Fills a dropdown with animal descriptions and keeps their ids in a parallel list, so option
 * index i maps to _animalIdsList[i]. Init replaces the options and listeners on each call and
 * selects the option for mappedId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UiAddAnimalInAnimalRoom : MonoBehaviour
{
    public TMP_Dropdown Dropdown;
    public Button RemoveButton;

    private UiAnimalRoomEditTab _controller;
    private List<int> _animalIdsList = new List<int>();
    /// <summary>
    /// The id given to Init, with -1 when nothing is mapped; later dropdown selections don't change
    /// it.
    /// </summary>
    public int GetMappedId { get; private set; }

    public void Init(Dictionary<int, string> itemsWithDesc, UiAnimalRoomEditTab tabController, int mappedId)
    {
        _controller = tabController;
        GetMappedId = mappedId;

        Dropdown.options.Clear();
        _animalIdsList = new List<int>();

        List<TMP_Dropdown.OptionData> container = new List<TMP_Dropdown.OptionData>();

        foreach (KeyValuePair<int, string> pair in itemsWithDesc)
        {
            _animalIdsList.Add(pair.Key);
            container.Add(new TMP_Dropdown.OptionData(pair.Value));
        }
        // Listeners are removed before the options and value change and re-added afterwards, so
        // the setup doesn't trigger OnDropdownValueChanged.
        Dropdown.onValueChanged.RemoveAllListeners();
        Dropdown.AddOptions(container);
        // For ids [3,7,9] and mappedId 7, Find returns 7 and IndexOf gives option 1; -1 selects
        // the first option. Find returns 0 for an absent id, so IndexOf then looks up id 0, or
        // gives -1 if there is none.
        Dropdown.value = mappedId == -1 ? 0 : _animalIdsList.IndexOf(_animalIdsList.Find(x => x == mappedId));
        Dropdown.onValueChanged.AddListener(OnDropdownValueChanged);

        RemoveButton.onClick.RemoveAllListeners();
        RemoveButton.onClick.AddListener(OnRemoveButtonClick);
    }

    private void OnDropdownValueChanged(int index)
    {
        // Only maps the index back to its id and logs both.
        int id = _animalIdsList[index];
        Debug.LogFormat("Index changed to #{0}; In list: {1}.", index, id);
    }

    private void OnRemoveButtonClick()
    {
    }
}
