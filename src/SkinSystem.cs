/*
 * Static helpers for the complex-detail skin shader: a folder table per equipment slot, the
 * 60-vector default mask data, and methods that set material keywords and values.
 * DefaultShaderMaskSets follows SkinData's layout of six sets of ten. It is copied into new skins
 * and uploaded by ResetComplexDetailToDefault. The four complex-detail keywords are kept
 * exclusive: the reset and SetComplexDetailMaterialKeywords enable one and disable the rest, and
 * IsMaterialUsingComplexDetail reports whether any of them is on.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.RaceEnum;
using UnityEngine;

#endregion

public class SkinSystem
{
    #region Enums

    /// <summary>
    /// Groups an edit index, two change flags and a skin Id into one return value.
    /// </summary>
    public struct SkinSearchableListReturn
    {
        public int editIndex;
        public bool searchStringChanged;
        public bool updateSearchableLists;
        public int skinDataId;
    }

    public enum SkinBaseType
    {
        /// <summary>
        /// SkinData.GetBaseType casts SkinType to this enum, so these explicit values 1–4 matter.
        /// </summary>
        Neutral = 1,
        Midland = 2,
        Ismir = 3,
        Sangmar = 4
    }

    public enum UvOptions
    {
        /// <summary>
        /// Members take 0–3 in order, the same range as an index such as SkinData.UsedUv.
        /// </summary>
        UV0,
        UV1,
        UV2,
        UV3
    }

    #endregion

    #region Public Fields
    /// <summary>
    /// Gives a relative folder per equipment slot, and several slots share a path. Indexing with a
    /// slot missing from the table throws.
    /// </summary>
    public static readonly Dictionary<Slot, string> _folders = new Dictionary<Slot, string>
    {
        {Slot.Helmet, "Helmets/Skins"},
        {Slot.Shoulders, "Shoulders/Skins"},
        {Slot.Armor, "Armor/Skins"},
        {Slot.Gloves, "Gloves/Skins"},
        {Slot.Legs, "Legs/Skins"},
        {Slot.Boots, "Boots/Skins"},
        {Slot.Belt, "Others/Skins"},
        {Slot.Cape, "Others/Skins"},
        {Slot.Shield, "Ekwipunek/Modele ekwipunku postaci/Modele broni/Skins"},
        {Slot.Weapon, "Ekwipunek/Modele ekwipunku postaci/Modele broni/Skins"},
        {Slot.Beard, "Others/Skins"},
        {Slot.Extra2, "Others/Skins"},
        {Slot.Earrings, "Others/Skins"},
        {Slot.Necklace, "Others/Skins"},
        {Slot.Ammo, "Ekwipunek/Modele ekwipunku postaci/Modele broni/Skins"},
        {Slot.Hairs, "Others/Skins"},
        {Slot.Null, "Others/Skins"}
    };

    /// <summary>
    /// This field is static, so one preview blend mode is shared by every user of the class.
    /// </summary>
    public static SkinBlendMode PreviewMode = SkinBlendMode.Midland;

    /// <summary>
    /// The array repeats one ten-vector set six times: four mask colors, an alpha row of 0.5, four
    /// glosses, and a gloss-alpha row of 1. SkinData copies it through CopyMaskSets, so editing a
    /// skin leaves this shared array unchanged.
    /// </summary>
    public static Vector4[] DefaultShaderMaskSets = new Vector4[]
    {
        // Mask Colorformasks
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 0.5f),
        // Mask Color's gloss
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(1, 1, 1, 1),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 0.5f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(1, 1, 1, 1),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 0.5f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(1, 1, 1, 1),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 0.5f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(1, 1, 1, 1),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 0.5f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(1, 1, 1, 1),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 0.5f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(0.5f, 0.5f, 0.5f, 1f),
        new Vector4(1, 1, 1, 1)
    };
    #endregion

    #region Private Fields
    static SkinDatabaseAsset _skinDatabase;
    static SkinTemporaryAsset _skinTemporary;
    #endregion

    #region Public Methods

    public static bool IsMaterialUsingComplexDetail(Material mat)
    {
        // Returns true when any one of the four complex-detail keywords is on. The checks stop at
        // the first match.
        return mat.IsKeywordEnabled("_COMPLEX_DETAIL_UVONLY") ||
               mat.IsKeywordEnabled("_COMPLEX_DETAIL12") ||
               mat.IsKeywordEnabled("_COMPLEX_DETAIL1234") ||
               mat.IsKeywordEnabled("_COMPLEX_DETAIL123456");
    }

    #endregion

    #region Get/Set

    public static SkinDatabaseAsset SkinDatabase
    {
        get
        {
            if (_skinDatabase == null)
            {
            }
            return _skinDatabase;
        }
    }

    public static SkinTemporaryAsset SkinTemporary
    {
        get
        {
            if (_skinTemporary == null)
            {
            }
            return _skinTemporary;
        }
    }

    #endregion

    #region Skin System

    public static void ResetComplexDetailToDefault(Material material)
    {
        // Returns a material to UV-only complex detail. The other three detail keywords, plus the
        // vertex-color and detail-multiply keywords, are turned off. The mask map is cleared, the
        // default 60 vectors are uploaded, and UV index 0 is chosen.
        SetKeyword(material, "_COMPLEX_DETAIL_UVONLY", true);
        SetKeyword(material, "_COMPLEX_DETAIL12", false);
        SetKeyword(material, "_COMPLEX_DETAIL1234", false);
        SetKeyword(material, "_COMPLEX_DETAIL123456", false);
        SetKeyword(material, "_VERTEXCOLOR", false);
        SetKeyword(material, "_VERTEXCOLOR_TERRAIN", false);
        SetKeyword(material, "_DETAIL_MULX2", false);

        material.SetTexture("_ComplexDetailMaskMap", null);

        material.SetVectorArray("_ComplexDetailMainData", DefaultShaderMaskSets);

        material.SetFloat("_ComplexDetailUV", 0);
    }

    public static void SetKeyword(Material m, string keyword, bool state)
    {
        // Maps a bool onto Unity's separate enable and disable calls.
        if (state)
        {
            m.EnableKeyword(keyword);
        }
        else
        {
            m.DisableKeyword(keyword);
        }
    }

    public static void SetComplexDetailMaterialKeywords(Material material, SkinData skin)
    {
        // Exactly one complex-detail keyword is enabled to match skin.Mode, and the other three
        // are disabled. Any unlisted mode falls back to UV-only. Vertex-color and detail keywords
        // are left as they are.
        switch (skin.Mode)
        {
            case ComplexDetailMode.OnlyUV:
                SetKeyword(material, "_COMPLEX_DETAIL_UVONLY", true);
                SetKeyword(material, "_COMPLEX_DETAIL12", false);
                SetKeyword(material, "_COMPLEX_DETAIL1234", false);
                SetKeyword(material, "_COMPLEX_DETAIL123456", false);
                break;
            case ComplexDetailMode.UvAnd2VertexColorMasks:
                SetKeyword(material, "_COMPLEX_DETAIL_UVONLY", false);
                SetKeyword(material, "_COMPLEX_DETAIL12", true);
                SetKeyword(material, "_COMPLEX_DETAIL1234", false);
                SetKeyword(material, "_COMPLEX_DETAIL123456", false);
                break;
            case ComplexDetailMode.UvAnd4VertexColorMasks:
                SetKeyword(material, "_COMPLEX_DETAIL_UVONLY", false);
                SetKeyword(material, "_COMPLEX_DETAIL12", false);
                SetKeyword(material, "_COMPLEX_DETAIL1234", true);
                SetKeyword(material, "_COMPLEX_DETAIL123456", false);
                break;
            case ComplexDetailMode.UvAnd6VertexColorMasks:
                SetKeyword(material, "_COMPLEX_DETAIL_UVONLY", false);
                SetKeyword(material, "_COMPLEX_DETAIL12", false);
                SetKeyword(material, "_COMPLEX_DETAIL1234", false);
                SetKeyword(material, "_COMPLEX_DETAIL123456", true);
                break;
            default:
                SetKeyword(material, "_COMPLEX_DETAIL_UVONLY", true);
                SetKeyword(material, "_COMPLEX_DETAIL12", false);
                SetKeyword(material, "_COMPLEX_DETAIL1234", false);
                SetKeyword(material, "_COMPLEX_DETAIL123456", false);
                break;
        }
    }

    public static void CopyMaskSets(Vector4[] srcMaskSets, ref Vector4[] dstMaskSets)
    {
        // A new array is always built, so the caller's field gets its own copy and later edits to
        // either array do not reach the other. Vector4 values are structs and copy by value.
        dstMaskSets = new List<Vector4>(srcMaskSets.ToList()).ToArray();
    }

    public static string GetColorMaskName(int channel)
    {
        // Channels 0–3 give R, G, B or A, and anything else gives an empty string. ResetSkin
        // passes i % 4, so its calls stay in range.
        switch (channel)
        {
            case 0:
                return "R";
            case 1:
                return "G";
            case 2:
                return "B";
            case 3:
                return "A";
        }

        return string.Empty;
    }

    #endregion
}
