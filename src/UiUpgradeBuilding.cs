/*
 * Card for one building in the upgrade chain, showing its name with tier, a header text and its
 * model icon. setHighlightOn turns on the frame and hides the open button, and isUpgrade shows the
 * delete button. OnClick selects the stored building in the workshops tab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiUpgradeBuilding : MonoBehaviour
{
    public Image BuildingImage;
    public Image FrameImage;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI Name;
    public Button DeleteButton;
    public Button OpenBuildingButton;
    
    private BuildingBaseData _buildingData;

    public void Init(BuildingBaseData buildingData, bool setHighlightOn = false, string headerText = "", bool isUpgrade = false)
    {
        _buildingData = buildingData;
        Name.text = buildingData.GetTranslatedNameWithTier();
        HeaderText.text = headerText;
        BuildingImage.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(buildingData.ModelPath);
        FrameImage.gameObject.SetActive(setHighlightOn);
        
        // Only cards without the highlight frame show the open button.
        OpenBuildingButton.gameObject.SetActive(!setHighlightOn);
        
        DeleteButton.gameObject.SetActive(isUpgrade);
    }

    public void OnClick()
    {
        EditorSTF.UiEditorManager._UiEconomyEditor.WorkshopsTab.SelectBuilding(_buildingData);
    }
}
