/*
 * Disables a menu button and gives it an explanatory tooltip when one of its block flags applies,
 * checking the flags in Start and whenever UpdateButtonInteractivity is called.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UiMenuStartButton : MonoBehaviour
{
    public Color InactiveTextColor;
    public TextMeshProUGUI Text;
    public Button Button;
    public bool BlockInDemo;
    public bool BlockWhenNoSaves;
    public bool BlockIfImpossibleContinue;
    public bool BlockAlways;
    public bool BlockInBuild;

    private UiTextTooltip _uiTooltip;

    private void Start()
    {
        UpdateButtonInteractivity();
    }

    /// <summary>
    /// Adds the tooltip component only on the first call; later calls just change its translation
    /// tag.
    /// </summary>
    private void SetTooltip(string tag)
    {
        if (_uiTooltip == null)
        {
            _uiTooltip = gameObject.AddComponent<UiTextTooltip>();
            _uiTooltip.TooltipTranslationTag = tag;
        }
        else
        {
            _uiTooltip.TooltipTranslationTag = tag;
        }
    }
    
    public void UpdateButtonInteractivity()
    {
        // The flags are checked in order, and only the first that applies sets the tooltip. The
        // order is demo modes, then BlockAlways, then builds outside the editor, then missing
        // saves, then a session that cannot be continued.
        if (BlockInDemo && PetsManager.IsPtakiOrSsaki)
        {
            Button.interactable = false;
            SetTooltip(PetsManager.GetTooltipTag());
        }
        else if (BlockAlways)
        {
            SetTooltip("TooltipNotAvailableYet");
            Button.interactable = false;
        }
        else if (BlockInBuild && !Application.isEditor)
        {
            SetTooltip("TooltipNotAvailableYet");
            Button.interactable = false;
        }
        else if(BlockWhenNoSaves && !StaticTagFinder.SaveGameSystem.FileManager.IsAnySaveExist)
        {
            Button.interactable = false;
            SetTooltip("GuiMainMenuContinueGameNoSavesTooltip");
        }
        else if (BlockIfImpossibleContinue && !StaticTagFinder.SaveGameSystem.FileManager.IsItPossibleToContinueSession)
        {
            Button.interactable = false;
            SetTooltip("GuiMainMenuContinueGameNoSavesTooltip");
        }

        // Greys the text whenever the button is not interactable, including when it was disabled
        // before this method ran.
        if (!Button.interactable)
        {
            Text.color = InactiveTextColor;
        }
    }
}
