/*
 * Dropdown built from a template option. Setup destroys the options it spawned before, clones the
 * template once per string and selects the starting index. Each clone reports its click to
 * SelectOption, which calls the stored handler, copies that option's text into the label and
 * closes the list. While open, the list is moved under Root, keeping its world position, and on
 * close it goes back under the dropdown itself.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Siege.ButtonHoldHandler;

public class UiDropdown : MonoBehaviour
{
    public UiDropdownSingleOption SingleOptionRef;
    public TextMeshProUGUI CurrentlySelectedLabel;
    public GameObject OptionsHolder;
    public Transform Root;

    Action<int> _onOptionSelected;
    List<UiDropdownSingleOption> _spawnedOptions = new List<UiDropdownSingleOption>();
    Vector2 _defaultPos;

    public void Setup(List<string> options, Action<int> onOptionSelected, int selectedIndex = 0, bool optionsAreTags = false)
    {
        // Calling Setup again replaces the earlier handler, so only the latest one fires on
        // each selection.
        _onOptionSelected = onOptionSelected;
        // destroy old ones spawned
        for (int i = 0; i < _spawnedOptions.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so old options are still in the
            // hierarchy during the frame of this call.
            Destroy(_spawnedOptions[i].gameObject);
        }
        _spawnedOptions.Clear();

        // setup and spawn new
        for (int i = 0; i < options.Count; i++)
        {
            // The template itself stays in place; each clone goes under the same parent and is
            // activated by its own Setup.
            UiDropdownSingleOption tmp = Instantiate(SingleOptionRef, SingleOptionRef.transform.parent, optionsAreTags);
            tmp.Setup(i, options[i], optionsAreTags, this);
            _spawnedOptions.Add(tmp);
        }

        // With an empty options list, index 0 is out of range and the label lookup in SelectOption
        // throws.
        SelectOption(selectedIndex);
    }

    public void SelectOption(int index)
    {
        // The handler runs before the label changes, so it sees the new index while the old label
        // is still shown.
        if (_onOptionSelected != null)
        {
            _onOptionSelected(index);
        }
        CurrentlySelectedLabel.text = _spawnedOptions[index].Text.text;
        SetOptionsHolderPanelState(false);
    }

    public void SetOptionsPanelState()
    {
        SetOptionsHolderPanelState(!OptionsHolder.activeSelf);
    }

    void SetOptionsHolderPanelState(bool state)
    {
        OptionsHolder.SetActive(state);
        // activeSelf is read after SetActive, so the reparenting follows the state just set.
        if (OptionsHolder.activeSelf && Root != null)
        {
            OptionsHolder.transform.SetParent(Root, true);
        }
        else if(!OptionsHolder.activeSelf && Root != null)
        {
            GetOptionsHolderToRoot();
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
        // Enabling the dropdown always starts with the list closed.
        SetOptionsHolderPanelState(false);
    }

    void OnDisable()
    {
        OptionsHolder.SetActive(false);
    }

    private void OnDestroy()
    {
        OptionsHolder.SetActive(false);
    }

    private void GetOptionsHolderToRoot()
    {
        if(Root != null)
        {
            OptionsHolder.transform.SetParent(transform, true);
        }
    }
}
