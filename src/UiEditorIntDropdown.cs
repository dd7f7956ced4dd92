/*
 * Builds a dropdown from int-keyed records by cloning a row prefab for each record; each row calls
 * back Select with its id. Setup starts with Clear, which destroys the old rows and also drops
 * every OnElementSelected subscriber, so listeners must subscribe after each Setup. Select updates
 * the label, hides the panel and then notifies listeners.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiEditorIntDropdown : MonoBehaviour
{
    public event Action<int> OnElementSelected;

    public UiEditorIntDropdownElement SingleElementRef;
    public Transform ParentForElements;

    public GameObject DropdownHolder;

    public TextMeshProUGUI SelectedLabel;

    public int SelectedId;

    /// <summary>
    /// Rows keyed by record id; the keys come from a dictionary and Clear empties this first, so
    /// Add never meets a duplicate.
    /// </summary>
    private Dictionary<int, UiEditorIntDropdownElement> _elements = new Dictionary<int, UiEditorIntDropdownElement>();

    public void Setup(Dictionary<int, string> recordsWithDescriptions, int selected)
    {
        Clear();

        foreach (var pair in recordsWithDescriptions)
        {
            UiEditorIntDropdownElement newElement = Instantiate(SingleElementRef, ParentForElements);
            newElement.Setup(pair.Key, pair.Value, this);
            _elements.Add(pair.Key, newElement);
        }

        SelectedId = selected;

        // An id that has no row shows "<None>", but SelectedId still keeps that id.
        if (_elements.ContainsKey(SelectedId))
        {
            SelectedLabel.text = _elements[SelectedId].Label.text;
        }
        else
        {
            SelectedLabel.text = "<None>";
        }
    }

    public void Select(int id)
    {
        SelectedId = id;
        // The id must be a key from the last Setup, otherwise the indexer throws
        // KeyNotFoundException.
        SelectedLabel.text = _elements[id].Label.text;

        Hide();

        // The panel is already hidden when listeners run.
        if (OnElementSelected != null)
        {
            OnElementSelected.Invoke(id);
        }
    }

    public void ChangePanelState()
    {
        DropdownHolder.SetActive(!DropdownHolder.activeSelf);
    }

    private void Hide()
    {
        DropdownHolder.SetActive(false);
    }

    public void Clear()
    {
        foreach (var pair in _elements)
        {
            Destroy(pair.Value.gameObject);
        }

        _elements.Clear();
        SelectedLabel.text = "<None>";

        if (OnElementSelected != null)
        {
            OnElementSelected = null;
        }

        Hide();
    }
}
