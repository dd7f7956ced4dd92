/*
 * Shows a character portrait on a scenario button: the default portrait when active, and the
 * obscured one with a desaturated border material when not.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiScenarioCharacterMiniature : MonoBehaviour
{

    public Image DiamondBorderImage;
    public Image ForegroundDiamondBorderImage;
    public Image PortraitImage;

    public Material GrayedOutMaterial;

    private string _saturationMatValueName = "_Saturation";


    public void Init(CharacterBaseData charData, bool activityState)
    {
        PortraitImage.sprite = activityState ? StaticTagFinder.CharactersDatabase.GetPortraitsWithId(charData.PortraitsId).Default : StaticTagFinder.CharactersDatabase.GetPortraitsWithId(charData.PortraitsId).Obscured;

        if (activityState == false)
        {
            // Both borders share a copy of the grey material, so setting its saturation leaves the
            // material asset unchanged.
            var mat = new Material(GrayedOutMaterial);
            DiamondBorderImage.material = mat;
            ForegroundDiamondBorderImage.material = mat;
            mat.SetFloat(_saturationMatValueName, 0);
        }
    }
}
