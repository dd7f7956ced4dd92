/*
 * Areas tab of the general settings: fills the area list with ten default districts when it is
 * empty, then shows one editor row per area. Rows are created on the first Init and only refreshed
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiGeneralSettingsEditorAreasTab : UiGeneralSettingsEditorTab
{
    public Transform AreasHolder;
    public UiAreaEditorProperties UiAreaEditorPropertiesPrefab;
    
    private List<UiAreaEditorProperties> _spawnedUi;
    
    public override void Init(ModGeneralSettings data)
    {
        base.Init(data);
        // An empty list is replaced with ten defaults, each pairing a district with name and
        // description keys, so the tab never opens with no areas; this also writes into the
        // settings object itself.
        if (data.Areas.Count == 0)
        {
            data.Areas = new List<AreaModData>()
            {
                new AreaModData(District.Marketplace, "GuiScavengeLocation_Edring_Zone_A_Name", "GuiScavengeLocation_Edring_Zone_A_Description"),
                new AreaModData(District.Cheapside,"GuiScavengeLocation_Edring_Zone_B_Name", "GuiScavengeLocation_Edring_Zone_B_Description"),
                new AreaModData(District.TheCraftsDistrict, "GuiScavengeLocation_Edring_Zone_C_Name", "GuiScavengeLocation_Edring_Zone_C_Description"),
                new AreaModData(District.TheHarbour, "GuiScavengeLocation_Edring_Zone_D_Name", "GuiScavengeLocation_Edring_Zone_D_Description"),
                new AreaModData(District.TheFilthies, "GuiScavengeLocation_Edring_Zone_E_Name", "GuiScavengeLocation_Edring_Zone_E_Description"),
                new AreaModData(District.TheGoldenCorner, "GuiScavengeLocation_Edring_Zone_F_Name", "GuiScavengeLocation_Edring_Zone_F_Description"),
                new AreaModData(District.TheTempleOfTheForefather, "GuiScavengeLocation_Edring_Zone_G_Name", "GuiScavengeLocation_Edring_Zone_G_Description"),
                new AreaModData(District.TheHighCity,"GuiScavengeLocation_Edring_Zone_H_Name", "GuiScavengeLocation_Edring_Zone_H_Description"),
                new AreaModData(District.TheLowTown, "GuiScavengeLocation_Edring_Zone_I_Name", "GuiScavengeLocation_Edring_Zone_I_Description"),
                new AreaModData(District.TarSmokersIsle,"GuiScavengeLocation_Edring_Zone_J_Name", "GuiScavengeLocation_Edring_Zone_J_Description"),
            };
        }
        InitAreas();
    }

    /// <summary>
    /// The first call creates one row per area; later calls refresh only the rows already built, so
    /// the row count stays as fixed by the first call.
    /// </summary>
    private void InitAreas()
    {
        if (_spawnedUi == null)
        {
            _spawnedUi = new List<UiAreaEditorProperties>();
            
            int count = _data.Areas.Count;
            for (int i = 0; i < count; i++)
            {
                UiAreaEditorProperties spawnedUi = Instantiate(UiAreaEditorPropertiesPrefab, AreasHolder);
                spawnedUi.Init(_data.Areas[i]);
                _spawnedUi.Add(spawnedUi);
            }
        }
        else
        {
            int count = _spawnedUi.Count;
            for (int i = 0; i < count; i++)
            {
                _spawnedUi[i].Refresh();
            }
        }
        
    }

}
