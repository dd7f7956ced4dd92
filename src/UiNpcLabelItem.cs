/*
 * List entry for one NPC in the NPC editor tab. Init stores the character data and its owning tab
 * and shows the translated name. Selecting forwards the data to the tab, and deleting runs only
 * after the user confirms in a decision window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiNpcLabelItem :UiEditorSelectableElement
{
    public TextMeshProUGUI NameText;
    public Image BorderImage;

    public Sprite DefaultBorder;
    public Sprite SelectedBorder;

    private UiNPCsEditorTab _controller;

    /// <summary>
    /// Reads through NPCBaseData, so it throws before Init has run.
    /// </summary>
    public string Name => NPCBaseData.Name;

    public CharacterBaseData NPCBaseData { get; private set; }

    public void Init(CharacterBaseData charBaseData, UiNPCsEditorTab controller)
    {
        _controller = controller;
        NPCBaseData = charBaseData;

        NameText.text = NPCBaseData.Name.Translate();  
    }

    public override void SetSelectedColor(bool state)
    {
        // Selection is shown by swapping the border sprite.
        BorderImage.sprite = state ? SelectedBorder : DefaultBorder;
    }

    public override void SelectClick()
    {
        base.SelectClick();

        _controller.SelectNPC(NPCBaseData, this);
    }

    /// <summary>
    /// The base delete and the tab's DeleteNPC both run inside the confirmation callback, so
    /// declining leaves the entry and the data untouched.
    /// </summary>
    public override void DeleteClick()
    {
        // show window from STF
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            base.DeleteClick();
            _controller.DeleteNPC(NPCBaseData);
        }, string.Format("Are you sure you want to delete text event \"{0}\"? (It cannot be undone)", NPCBaseData.Name.Translate()));
    }

    /// <summary>
    /// Re-runs Init with the stored data so an edited name is translated and shown again.
    /// </summary>
    public void RefreshName()
    {
        Init(NPCBaseData, _controller);
    }
}
