/*
 * Map mark for a scavenge spawner that highlights when selected, forwards clicks to its
 * controller, and can switch its tooltip to a pets-manager tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiScavengeMapMark : UiMapMark
{
    public GameObject Highlight;

    public ScavengeSpawner ScavengeSpawner
    {
        get
        {
            // Null when the attached object is not a ScavengeSpawner.
            return MapMarkObject as ScavengeSpawner;
        }
    }

    public void SelectClick()
    {
        _controller.SelectScavengeSpawn(this);
    }

    public void SetSelectedMapMarkData()
    {
        // Without an attached object, the existing mark data is kept and only the icons and
        // tooltip refresh.
        if (MapMarkObject != null)
        {
            _markData = ScavengeSpawner.GetSelectedMapMarkData();
        }
        SetIcons();
        UiTextTooltip.TooltipTranslationTag = _markData.Text;
    }

    public override void RefreshIconAndTooltip()
    {
        base.RefreshIconAndTooltip();
        // Overrides the tooltip set by the base refresh, so it must run after that call.
        if( PetsManager.IsPtaki && ScavengeSpawner.IsBlockedOrIsPtakiAndPtakiBlocked)
        {
            UiTextTooltip.TooltipTranslationTag = PetsManager.GetTooltipTag();
        }
    }

}
