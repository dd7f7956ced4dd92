/*
 * Animals tab of the general settings: creates an item palette once and keeps one of two animal
 * buttons highlighted by color.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGeneralSettingsEditorAnimalsTab : UiGeneralSettingsEditorTab
{
    public Color SelectedColor;
    public Color NotSelectedColor;

    public Button PigsButton;
    public Button ChickensButton;

    public Transform ItemsPaletteHolder;
    public UiItemsPalette UiItemsPalettePrefab;
    
    private UiItemsPalette _uiItemsPalette;

    /// <summary>
    /// Each Init resets the highlight to the pigs button, while the palette survives from earlier
    /// calls.
    /// </summary>
    public override void Init(ModGeneralSettings data)
    {
        base.Init(data);
        InitItemsPalette();
        PigsButtonClick();
    }

    private void InitItemsPalette()
    {
        if (_uiItemsPalette == null)
        {
            _uiItemsPalette = Instantiate(UiItemsPalettePrefab, ItemsPaletteHolder);
            _uiItemsPalette.InitPalette(false, true, true, 5, 745, 62, 4);
        }
    }

    /// <summary>
    /// Only changes the button colors; the two click handlers mirror each other.
    /// </summary>
    public void PigsButtonClick()
    {
        PigsButton.image.color = SelectedColor;
        ChickensButton.image.color = NotSelectedColor;
    }

    public void ChickensButtonClick()
    {
        ChickensButton.image.color = SelectedColor;
        PigsButton.image.color = NotSelectedColor;
    }

}
