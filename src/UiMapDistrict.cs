/*
 * Handles pointer input on one district shape of the map. Entering marks it active, starts a
 * quarter-second realtime delay before the highlight colour is applied, and shows a tooltip.
 * Leaving restores the default colour, hides the tooltip and cancels any pending highlight. When
 * PetsManager.IsPtaki or IsSsaki is set and the district is outside the matching list, the tooltip
 * is a fixed text. Otherwise it lists the district's resources by tier, using data from
 * MapDistrictsController, together with its alert level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiMapDistrict : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Image Image;
    public TextMeshProUGUI DistrictName;
    public District District;

    /// <summary>
    /// Set on enter and cleared on exit; MapDistrictsController reads it to decide which districts
    /// to reset.
    /// </summary>
    public bool IsActive {get; private set;}
    
    private Color _defaultColor;
    private Color _highlightedColor;
    
    private MapDistrictsController _controller;

    private ITooltipFactory _tooltipFactory;
    private UiTextTooltip _uiTooltip;
    /// <summary>
    /// Non-null only while a delayed highlight is pending; HighlightWithDelay clears it when it
    /// finishes.
    /// </summary>
    private Coroutine _highlightCoroutine;

    private List<District> _demoDistricts = new List<District>()
    {
        District.Marketplace,
        District.TheGoldenCorner,
        District.Cheapside
    };

    private List<District> _previewDistricts = new List<District>()
    {
        District.Marketplace,
        District.Cheapside,
        District.TheCraftsDistrict,
        District.TheHarbour,
        District.TheFilthies,
        District.TheGoldenCorner,
    };
    public void Init(MapDistrictsController controller, float alphaTreshold, Color defaultColor, Color highlightedColor, Color fontColor)
    {
        _controller = controller;
        this._defaultColor = defaultColor;
        this._highlightedColor = highlightedColor;
        // Sprite pixels with alpha below the threshold are ignored by raycasts, so only the
        // visible shape responds.
        this.Image.alphaHitTestMinimumThreshold = alphaTreshold;
        Image.color = _defaultColor;
        if (DistrictName != null)
        {
            DistrictName.color = fontColor;
            DistrictName.text = LanguageManager.Translate(MapDistrictsController.GetTagForDistrict(District));
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (UiManager.Instance != null)
        {
            UiManager.Instance.UiMap.PointerClick(eventData);
        } 
    }

    private IEnumerator HighlightWithDelay()
    {
        // A realtime wait, so the delay still passes when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.25f);
        Image.color = _highlightedColor;
        _highlightCoroutine = null;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        IsActive = true; 
        // Only one delayed highlight runs at a time; re-entering while one is pending does not
        // start another.
        if (_highlightCoroutine == null)
        {
            _highlightCoroutine = StartCoroutine(HighlightWithDelay());
        }
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsActive = false; 
        Image.color = _defaultColor;
        // Castle and None never show the shared tooltip, so they do not hide it either.
        if (District != District.None && District != District.Castle)
        {
            StaticTagFinder.TooltipManager.HideTooltip();
        }
        if (_highlightCoroutine != null)
        {
            // Stopping the pending coroutine keeps the highlight from being applied after the
            // pointer has left.
            StopCoroutine(_highlightCoroutine);
            _highlightCoroutine = null;
        }
    }

    private void ShowTooltip()
    {
        if (District == District.Castle || District == District.None)
        {
            return;
        }
        
        if (PetsManager.IsPtaki && !_demoDistricts.Contains(District))
        {
            // The text tooltip component is added only once; later entries return early without
            // changing it.
            if (_uiTooltip == null)
            {
                _uiTooltip = gameObject.AddComponent<UiTextTooltip>();
                _uiTooltip.TooltipTranslationTag = PetsManager.GetTooltipTag();
                _uiTooltip.OnPointerEnter(null);
            }
            return;
        }
        
        if (PetsManager.IsSsaki && !_previewDistricts.Contains(District))
        {
            if (_uiTooltip == null)
            {
                _uiTooltip = gameObject.AddComponent<UiTextTooltip>();
                _uiTooltip.TooltipTranslationTag = "TooltipUnavailableInPreview";
                _uiTooltip.OnPointerEnter(null);
            }
            return;
        }
        
        var tag = MapDistrictsController.GetTagForDistrict(District);
        var tagDescr = MapDistrictsController.GetTagForDistrictDescription(District);
        // Districts without a name tag in the mod areas get no tooltip.
        if (!string.IsNullOrEmpty(tag))
        {
            var plenty = _controller.GetItemsForDistrict(District, ResourcesCount.Plenty);
            var average = _controller.GetItemsForDistrict(District, ResourcesCount.Average);
            var few = _controller.GetItemsForDistrict(District, ResourcesCount.Few);
            var alertLevel = StaticTagFinder.AlertManager.GetAlertLevelInDistrict(District);
            
            // The factory is created on the first entry and re-initialised on later entries with
            // fresh resource text and alert level.
            if(_tooltipFactory == null)
            _tooltipFactory = new DistrictTooltipFactory(LanguageManager.Translate(tag), 
                LanguageManager.Translate(tagDescr), plenty, average, few, alertLevel);
            else (_tooltipFactory as DistrictTooltipFactory).Init(LanguageManager.Translate(tag), 
                LanguageManager.Translate(tagDescr), plenty, average, few, alertLevel);
            StaticTagFinder.TooltipManager.ShowTooltip(_tooltipFactory, 300f, float.NaN);
        }
    }
}
