/*
 * Stores the texts and alert level for a district tooltip. Each request creates a fresh
 * DistrictTooltipBehaviour from the prefab and fills it from the stored values.
 */
using UnityEngine;

public class DistrictTooltipFactory : TooltipFactoryBase
{
    DistrictTooltipBehaviour _cachedTooltipInstance;

    string _header;
    string _description;
    string _plentyResources;
    string _averageResources;
    string _fewResources;
    AlertLevel _alertLevel;

    public DistrictTooltipFactory(string header, string description, string plentyResources, string averageResources, string fewResources,
            AlertLevel alertLevel)
    {
        Init(header, description, plentyResources, averageResources, fewResources,
            alertLevel);
    }

    public override TooltipModel TooltipModel => TooltipModel.District;

    /// <summary>
    /// This can be called again after construction to replace the stored values, and the next
    /// CreateTooltip uses them.
    /// </summary>
    public void Init(string header, string description, string plentyResources, string averageResources, string fewResources,
            AlertLevel alertLevel)
    {
        _header = header;
        _description = description;
        _plentyResources = plentyResources;
        _averageResources = averageResources;
        _fewResources = fewResources;
        _alertLevel = alertLevel;
    }

    public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight)
    {
        // No instance is reused: every call instantiates under DistrictTooltipHolder at the fixed
        // position (10000, 10000, 0), and the field is overwritten with the newest instance.
        TooltipBehaviourBase tooltipRef = Object.Instantiate(tooltipPrefab, new Vector3(10000f, 10000f, 0f), Quaternion.identity, StaticTagFinder.TooltipManager.DistrictTooltipHolder);
        _cachedTooltipInstance = tooltipRef as DistrictTooltipBehaviour;
        _cachedTooltipInstance.Init(_header, _description, _plentyResources, _averageResources, _fewResources, _alertLevel);
        return _cachedTooltipInstance;
    }
}
