/*
 * Shows a tooltip for an animal, with a translated name and description chosen by animal type and
 * the animal's feed status. While enabled, it is registered with the load balancer, whose
 * UpdateTick calls keep re-placing it through CameraUtility.CalculateOffsetOnScreen. Visibility
 * goes through the base class's WantToBeActive and ChangeActivity.
 */
using Elvivia.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles tooltip appereances
/// </summary>
public class UiTooltipAnimal : UiBaseObject, ILoadBalancerTick 
{
    public Canvas CanvasToDisplay;
    public RectTransform TooltipRectTransform;

    public Vector3 Offset;

    public Text NameText;
    public Text DescriptionText;
    public Text StatusText;

    private int _loadBalancerId;

    private void Start()
    {
        Type = UiSelectableType;
        // Subscribes to the disabler once at start and unsubscribes when destroyed.
        SubscribeToDisabler();
    }

    private void OnDestroy()
    {
        UnubsribeFromDisabler();
    }

    /// <summary>
    /// Load-balancer registration follows the enabled state, so the tooltip is only repositioned
    /// while it is enabled.
    /// </summary>
    private void OnEnable()
    {
        AddLoadBalancerTick();
    }

    private void OnDisable()
    {
        RemoveLoadBalancerTick();
    }

    /// <summary>
    /// Declared with new, so it hides any base-class UpdateTick rather than overriding it.
    /// </summary>
    public new void UpdateTick()
    {
        SetPosition();
    }

    public void ShowTooltipAnimal(AnimalAI animal)
    {
        // Only chickens and pigs have text; any other type blanks the name and description but
        // still shows the feed status.
        switch (animal.Type)
        {
            case AnimalType.Chicken:
                NameText.text = LanguageManager.Translate("GuiChickenName");
                DescriptionText.text = LanguageManager.Translate("GuiChickenDescription");
                break;
            case AnimalType.Pig:
                NameText.text = LanguageManager.Translate("GuiPigName");
                DescriptionText.text = LanguageManager.Translate("GuiPigDescription");
                break;
            default:
                NameText.text = string.Empty;
                DescriptionText.text = string.Empty;
                break;
        }
        StatusText.text = animal.FeedStatus;

        gameObject.transform.position = CameraUtility.CalculateOffsetOnScreen(CanvasToDisplay, Offset, TooltipRectTransform.sizeDelta);
        WantToBeActive = true;
        ChangeActivity();
    }

    public void HideTooltip()
    {
        // Skipped when already inactive, so hiding twice does nothing.
        if (gameObject.activeSelf)
        {
            WantToBeActive = false;
            ChangeActivity();
        }
    }

    private void SetPosition()
    {
        gameObject.transform.position = CameraUtility.CalculateOffsetOnScreen(CanvasToDisplay, Offset, TooltipRectTransform.sizeDelta);
    }

    #region LoadBalancing
    public void RemoveLoadBalancerTick()
    {
        // The id is passed by ref so the unregister call can update the stored value.
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    /// <summary>
    /// Returns the id from the most recent registration.
    /// </summary>
    public int GetId() => _loadBalancerId;
    #endregion
}
