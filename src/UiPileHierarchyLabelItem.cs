/*
 * Shows a pile in the editor's hierarchy list as a row of item miniatures plus a name built from
 * the pile's Id and district prefix. Init gives the speaker to the base class first, then rebuilds
 * the miniatures and the name; both read _labelSpeaker as a PileObjectSpeaker.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiPileHierarchyLabelItem : UiHierarchyLabelItem
{
    public Transform MiniaturesHolder;
    public UiMiniaturePileItem UiMiniaturePrefab;

    private List<UiMiniaturePileItem> _uiIminiatures = new List<UiMiniaturePileItem>();

    /// <summary>
    /// Rebuilds from scratch. The previous miniatures are destroyed and the list is cleared, then
    /// one miniature per entry in PileBaseData.Items is created under MiniaturesHolder, so calling
    /// this again never stacks duplicates.
    /// </summary>
    public void SetPileMiniatures()
    {
        PileObjectSpeaker pile = (PileObjectSpeaker)_labelSpeaker;
        for (int i = 0; i < _uiIminiatures.Count; i++)
        {
            Destroy(_uiIminiatures[i].gameObject);
        }
        _uiIminiatures.Clear();

        for (int i = 0; i < pile.PileBaseData.Items.Count; i++)
        {
            var data = pile.PileBaseData.Items[i];
            UiMiniaturePileItem uiMiniature = Instantiate(UiMiniaturePrefab, MiniaturesHolder);
            _uiIminiatures.Add(uiMiniature);
            uiMiniature.Init(data);
        }
    }

    public void SetName()
    {
        var pile = _labelSpeaker as PileObjectSpeaker;
        District district = StaticTagFinder.SplatMapManager.GetDistrictForPosition(pile.PileBaseData.Position.ToVector3());
        // A district with no entry in DistrictPrefixes shows "None", so a pile with Id 7 there
        // reads "[7] [None]".
        string districtPrefix = UiPropertyLabel.DistrictPrefixes.ContainsKey(district) ? UiPropertyLabel.DistrictPrefixes[district] : "None";
        Name.text = string.Format("[{0}] [{1}]", pile.PileBaseData.Id, districtPrefix);
    }

    public override void Init(ObjectSpeaker speaker, UiHierarchyLabel controller)
    {
        base.Init(speaker, controller);
        SetPileMiniatures();
        SetName();
    }
}
