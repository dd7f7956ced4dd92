/*
 * Shows one trader stack as a toggle plus a row of item miniatures, and keeps the toggle in step
 * with a node consequence's list of stack indices to add. Init stores the consequence, trader data
 * and stack, and reads whether the stack's index is already listed into _isAdded. It then either
 * builds a toggle field bound to _isAdded by name or refreshes the one it already built. When the
 * toggle changes, SelectDeselectStack adds the index to the list or removes it. Stacks are
 * identified only by their position in TraderStacks, so reordering the stacks changes which stack
 * a stored index refers to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiTraderStackSelect : MonoBehaviour
{
    public UiCharacterPropToggle Toggle;
    public Transform ItemMiniaturesHolder;
    public UiMiniaturePileItem UiMiniaturePrefab;
    public Transform UiToggleHolder;

    private NodeConsequence _nodeConsequence;
    private TraderData _traderData;
    private TraderStack _stack;

    private List<UiMiniaturePileItem> _uiMiniatures = new List<UiMiniaturePileItem>();
    private UiValueEditorEdit _uiToggle;

    /// <summary>
    /// The generated toggle is bound to this field by its name, and SelectDeselectStack reads it as
    /// the requested state.
    /// </summary>
    [SiegeEditorTagNameField("")]
    [HideInInspector]
    public bool _isAdded;

    public void Init(NodeConsequence nodeConsequence, TraderData traderData, TraderStack stack)
    {
        _nodeConsequence = nodeConsequence;
        _traderData = traderData;
        _stack = stack;

        // This must be set before the toggle is generated or updated, so that the toggle opens
        // showing the stored selection.
        _isAdded = IsStackSelected();

        // The toggle is built once; later Init calls on the same object only refresh it against
        // the new data.
        if (_uiToggle == null)
        {
            _uiToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(this, nameof(_isAdded), UiToggleHolder, SelectDeselectStack, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(this, nameof(_isAdded), _uiToggle);
        }

        InitResourceMiniatures(_stack.Items);
    }

    private void SelectDeselectStack()
    {
        // If _stack is not in TraderStacks, IndexOf gives -1, and that is the value that gets
        // added or removed.
        int stackIndex = _traderData.TraderStacks.IndexOf(_stack);

        if (_isAdded)
        {
            // The Contains check keeps the index from being listed twice when the toggle is
            // switched on repeatedly.
            if (!_nodeConsequence.TraderStacksToAdd.Contains(stackIndex))
                _nodeConsequence.TraderStacksToAdd.Add(stackIndex);

            return;
        }

        if (_nodeConsequence.TraderStacksToAdd.Contains(stackIndex))
            _nodeConsequence.TraderStacksToAdd.Remove(stackIndex);
    }

    private bool IsStackSelected()
    {
        int stackIndex = _traderData.TraderStacks.IndexOf(_stack);
        return _nodeConsequence.TraderStacksToAdd.Contains(stackIndex);
    }

    private void InitResourceMiniatures(List<RandomValue> randomItems)
    {
        List<ItemInfo> items = new List<ItemInfo>();
        for (int i = 0; i < randomItems.Count; i++)
        {
            items.Add(new ItemInfo(randomItems[i]));
        }

        // Old miniatures are destroyed before new ones are spawned, so calling Init again does not
        // pile up rows.
        for (int i = 0; i < _uiMiniatures.Count; i++)
        {
            Destroy(_uiMiniatures[i].gameObject);
        }
        _uiMiniatures.Clear();

        for (int i = 0; i < items.Count; i++)
        {
            if (i < items.Count)
            {
                // Each miniature gets a new RandomValue built from the ItemInfo, not the stack's
                // own RandomValue object.
                RandomValue item = new RandomValue(items[i]);

                UiMiniaturePileItem uiMiniature = Instantiate(UiMiniaturePrefab, ItemMiniaturesHolder);
                uiMiniature.Init(item);
                _uiMiniatures.Add(uiMiniature);
            }
        }
    }
}
