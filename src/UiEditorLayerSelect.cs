/*
 * Builds five layer buttons once and lets callers refresh how they look. Init returns at once if
 * buttons already exist, so calling it again creates no duplicates. Each button is given its
 * index, from 0 to 4, and this selector.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiEditorLayerSelect : MonoBehaviour
{
    public UiObjectLayerButton UiObjectLayerButtonPrefab;
    public RectTransform UiObjectLayerButtonsHolder;
    private List<UiObjectLayerButton> _uiLayerButtons = new List<UiObjectLayerButton>();

    public void Init()
    {
        if (this._uiLayerButtons.Count != 0)
            return;
        for (int index = 0; index < 5; ++index)
        {
            UiObjectLayerButton uiObjectLayerButton = Object.Instantiate<UiObjectLayerButton>(this.UiObjectLayerButtonPrefab, UiObjectLayerButtonsHolder);
            this._uiLayerButtons.Add(uiObjectLayerButton);
        }
        for (int index = 0; index < this._uiLayerButtons.Count; ++index)
        {
            UiObjectLayerButton uiLayerButton = this._uiLayerButtons[index];
            uiLayerButton.InitSelectCurrentLayerButton(index, this);
        }
    }

    /// <summary>
    /// Asks each created button to update its button and sprite state.
    /// </summary>
    public void RefreshButtons()
    {
        for (int index = 0; index < this._uiLayerButtons.Count; ++index)
        {
            UiObjectLayerButton uiLayerButton = this._uiLayerButtons[index];
            uiLayerButton.SetButtonAndSpriteState();
        }
    }
}
