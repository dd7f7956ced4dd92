/*
 * Groups one material with five SkinData slots, one per race plus a main skin, together with a
 * mask texture and shared-material index records. SetSkinData routes an incoming skin into the
 * slot for a Race value and stores a copy, not the caller's object.
 */
using System;
using Assets.Scripts.RaceEnum;
using UnityEngine;

[Serializable]
public class SkinDataContainer
{
    #region Public fields

    //Skin shader params
    public int SkinId;
    public Material Material;
    public SkinData NeutralSkindata;
    public SkinData IsmirSkindata;
    public SkinData MidlandSkindata;
    public SkinData AzebSkindata;
    public SkinData MainSkindata;
    public Texture2D MaskTexture;
    public SkinSharedMaterialsIndexes[] SharedMaterialsIndexes;

    /// <summary>
    /// This field is NonSerialized, so the working copy is not saved with the container.
    /// </summary>
    [NonSerialized] public SkinData TempMainSkindata;
    #endregion

    #region Constructors

    public SkinDataContainer(Material material)
    {
        Material = material;
        // All six skins start as flagged defaults tied to the given material.
        NeutralSkindata = new SkinData("Default", true, material);
        IsmirSkindata = new SkinData("Default", true, material);
        MidlandSkindata = new SkinData("Default", true, material);
        AzebSkindata = new SkinData("Default", true, material);
        MainSkindata = new SkinData("Default", true, material);
        TempMainSkindata = new SkinData("Default", true, material);
    }

    public SkinDataContainer(Material material, SkinData neutralSkindata, SkinData ismirSkindata,
        SkinData midlandSkindata,
        SkinData azebSkindata, SkinData mainSkindata, Texture2D maskTexture = null)
    {
        Material = material;
        NeutralSkindata = neutralSkindata;
        IsmirSkindata = ismirSkindata;
        MidlandSkindata = midlandSkindata;
        AzebSkindata = azebSkindata;
        MainSkindata = mainSkindata;
        MaskTexture = maskTexture;
    }

    /// <summary>
    ///     Copies data provided in skindatacontainer given by param.
    /// </summary>
    /// <param name="containerToCopyFrom"></param>
    public SkinDataContainer(SkinDataContainer containerToCopyFrom)
    {
        // Only Material and the five skins carry over, each rebuilt and copied with its Id.
        // MaskTexture, SkinId, SharedMaterialsIndexes and TempMainSkindata keep their defaults.
        Material = containerToCopyFrom.Material;
        NeutralSkindata = new SkinData();
        IsmirSkindata = new SkinData();
        MidlandSkindata = new SkinData();
        AzebSkindata = new SkinData();
        MainSkindata = new SkinData();

        NeutralSkindata.CopyParameters(containerToCopyFrom.NeutralSkindata, true);
        IsmirSkindata.CopyParameters(containerToCopyFrom.IsmirSkindata, true);
        MidlandSkindata.CopyParameters(containerToCopyFrom.MidlandSkindata, true);
        AzebSkindata.CopyParameters(containerToCopyFrom.AzebSkindata, true);
        MainSkindata.CopyParameters(containerToCopyFrom.MainSkindata, true);
    }

    #endregion

    #region Getters

    public int MaterialId
    {
        // This is Unity's instance ID of whatever Material holds at the moment of access.
        get { return Material.GetInstanceID(); }
    }

    #endregion

    #region Class Specific
    /// <summary>
    /// The stored copy comes from SkinData's copy constructor, which leaves its Id at -1. Race.None
    /// fills the neutral slot and AzebianEmpire fills the Azeb slot. Race.All and any unlisted race
    /// change nothing, and MainSkindata is never set here.
    /// </summary>
    public void SetSkinData(SkinData data, Race race)
    {
        switch (race)
        {
            case Race.None:
                NeutralSkindata = new SkinData(data);
                break;

            case Race.Ismir:
                IsmirSkindata = new SkinData(data);
                break;

            case Race.Midland:
                MidlandSkindata = new SkinData(data);
                break;

            case Race.AzebianEmpire:
                AzebSkindata = new SkinData(data);
                break;

            case Race.All:
                break;
        }
    }
    #endregion
}
