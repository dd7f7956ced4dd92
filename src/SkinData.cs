/*
 * Holds one skin's editable shader data: a name, a SkinType, a complex-detail mode, the materials
 * it suits, links to base skins by Id, and sixty Vector4 values laid out as six sets of ten. In
 * each set, entries 0–3 are colors for four masks, entry 4 packs those masks' alphas into x, y, z
 * and w, entries 5–8 are glosses and entry 9 packs the gloss alphas, which gives 24 masks in all.
 * Every constructor runs ResetSkin first, so all arrays exist before names or copied values go in.
 * BlendWithBase builds the values meant for a material by taking, mask by mask, either this skin's
 * data or a base skin's.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static SkinSystem;

#endregion

/// <summary>
///     Class holds complex detail skin data.
///     Stores shader skin data.
/// </summary>
[Serializable]
public class SkinData
{
    #region Public fields
    /// <summary>
    /// -1 marks a skin without an Id. SkinDatabaseAsset.AddSkin assigns real ones, and
    /// FindSkin(int) treats -1 as no skin.
    /// </summary>
    public int Id = -1;
    public SkinType Type;
    public ComplexDetailMode Mode;
    public bool EditorFoldedCompatibleMaterials;
    public string EditorName;
    public Material[] EditorCompatibleMaterials = new Material[1];

    /// <summary>
    /// These are Ids of linked base skins, with -1 when unset. SetUnusedOnSkinData clears any that
    /// point at a removed skin.
    /// </summary>
    public int EditorBaseIsmirId = -1;
    public int EditorBaseMidlandId = -1;
    public int EditorBaseSangmarId = -1;
    public int EditorBaseNeutralId = -1;

    /// <summary>
    ///     Index of the used uv channel
    /// </summary>
    public int UsedUv;

    /// <summary>
    /// There is one flag per mask, indexed set * 4 + channel. True keeps this skin's own values in
    /// BlendWithBase instead of the base skin's.
    /// </summary>
    public bool[] MainMaskOverride = new bool[24];

    public string[] EditorMaskNames = new string[24];
    public bool[] EditorFoldedMasks = new bool[24];

    public int[] EditorUsedMaskBitMasks = new int[24];

    public Texture2D MaskTexture;

    /// <summary>
    /// Mask i lives in set i / 4 at channel i % 4.
    /// </summary>
    public Vector4[] ShaderMaskSets = new Vector4[60];
    /// <summary>
    /// Holds the last BlendWithBase result. Each call swaps in a fresh copy before editing, so
    /// arrays returned earlier are not changed by later calls.
    /// </summary>
    Vector4[] _shaderMaskSetsBlended = new Vector4[60];

    public bool IsDebugDefault;

    #endregion

    #region Constructors

    public SkinData(string name, bool isDebugDefault = false, Material mat = null)
    {
        // ResetSkin runs first so that the arrays and default mask values exist before the name
        // and the single material slot are filled.
        ResetSkin();
        EditorName = name;
        EditorCompatibleMaterials[0] = mat;
        IsDebugDefault = isDebugDefault;
    }

    public SkinData()
    {
        ResetSkin();
        EditorName = "default";
        IsDebugDefault = true;
    }

    public SkinData(SkinData toCopy, bool addCopyString = false, bool copyId = false)
    {
        // ResetSkin allocates the destination arrays that CopyParameters block-copies into, so it
        // must come first. Without copyId, the new skin keeps Id -1.
        ResetSkin();
        CopyParameters(toCopy, copyId);
        if (addCopyString)
        {
            EditorName += " (Copy)";
        }
    }
    #endregion

    #region Helpers

    /// <summary>
    /// maskIndex 0–3 selects a color at set*10+maskIndex and a gloss at set*10+5+maskIndex, then
    /// one component of the alpha row (set*10+4, set to 0.5) and of the gloss-alpha row (set*10+9,
    /// set to 1). For set 2, mask 1, entries 21 and 26 become (0.5,0.5,0.5,1), 24.y becomes 0.5 and
    /// 29.y becomes 1.
    /// </summary>
    public void ResetMaskToDefaultValues(int maskSetIndex, int maskIndex)
    {
        ShaderMaskSets[maskSetIndex * 10 + maskIndex] = new Vector4(0.5f, 0.5f, 0.5f, 1f);
        ShaderMaskSets[maskSetIndex * 10 + 5 + maskIndex] = new Vector4(0.5f, 0.5f, 0.5f, 1f);

        switch (maskIndex)
        {
            case 0:
                // Array elements are variables, so one component can be set in place without a
                // copy.
                ShaderMaskSets[maskSetIndex * 10 + 4].x = .5f;
                ShaderMaskSets[maskSetIndex * 10 + 9].x = 1f;
                break;
            case 1:
                ShaderMaskSets[maskSetIndex * 10 + 4].y = .5f;
                ShaderMaskSets[maskSetIndex * 10 + 9].y = 1;
                break;
            case 2:
                ShaderMaskSets[maskSetIndex * 10 + 4].z = .5f;
                ShaderMaskSets[maskSetIndex * 10 + 9].z = 1;
                break;
            case 3:
                ShaderMaskSets[maskSetIndex * 10 + 4].w = .5f;
                ShaderMaskSets[maskSetIndex * 10 + 9].w = 1;
                break;
        }
    }

    public void ResetAllMasksToDefaultValues(int maskSetIndex)
    {
        for (int i = 0; i < 4; ++i)
        {
            ResetMaskToDefaultValues(maskSetIndex, i);
        }
    }

    #endregion

    #region Skin Type Check

    /// <summary>
    ///     Check if this Skin is base skin
    /// </summary>
    /// <returns></returns>
    public bool IsSkinBaseNation()
    {
        // Both range checks depend on the numeric order of SkinType's members. IsSkinBase widens
        // the start from BaseMidland to BaseNeutral.
        return Type >= SkinType.BaseMidland && Type <= SkinType.BaseSangmar;
    }

    public bool IsSkinBase()
    {
        return Type >= SkinType.BaseNeutral && Type <= SkinType.BaseSangmar;
    }

    public bool IsSkinBaseNeutral()
    {
        return Type == SkinType.BaseNeutral;
    }

    public bool IsSkinMain()
    {
        return Type == SkinType.Main;
    }

    public SkinBaseType GetBaseType()
    {
        // The cast keeps the underlying number, so it lands on SkinBaseType's Neutral=1…Sangmar=4
        // only where SkinType uses the same numbers.
        return (SkinBaseType) Type;
    }

    public SkinType GetSkinType()
    {
        return Type;
    }
    #endregion

    #region Skin System Helpers
    /// <summary>
    ///     Tool method which will serve to make every element in array for mask
    ///     set to default when adding new
    /// </summary>
    public void ResetAllMaskSetsToDefaultValues()
    {
        // Six sets of four masks cover all 60 entries, which leaves values equal to
        // SkinSystem.DefaultShaderMaskSets.
        for (int i = 0; i < 6; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                ResetMaskToDefaultValues(i, j);
            }
        }
    }

    /// <summary>
    ///     Checks if Skin can be assigned to certain material
    /// </summary>
    /// <param name="mat"></param>
    /// <returns></returns>
    public bool IsCompatibleWith(Material mat)
    {
        // Entries are compared by reference. A null mat matches when any slot is null, as it is in
        // a skin built without a material.
        if (EditorCompatibleMaterials.Contains(mat))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    ///     Resets id on SkinData to specified
    ///     meaning unused skin data in Editor.
    /// </summary>
    /// <param name="skinDataToRemove"></param>
    public void SetUnusedOnSkinData(SkinData skinDataToRemove)
    {
        // The four links are checked independently, so a skin linked in several roles loses all of
        // them.
        if (EditorBaseIsmirId == skinDataToRemove.Id)
        {
            EditorBaseIsmirId = -1;
        }

        if (EditorBaseMidlandId == skinDataToRemove.Id)
        {
            EditorBaseMidlandId = -1;
        }

        if (EditorBaseSangmarId == skinDataToRemove.Id)
        {
            EditorBaseSangmarId = -1;
        }

        if (EditorBaseNeutralId == skinDataToRemove.Id)
        {
            EditorBaseNeutralId = -1;
        }
    }
    #endregion

    #region Skin Data manipulation
    /// <summary>
    ///     Reset all skin parameters to their default values
    /// </summary>
    public void ResetSkin()
    {
        // The arrays are replaced rather than cleared. The mask sets are copied from
        // SkinSystem.DefaultShaderMaskSets, not shared with it.
        EditorCompatibleMaterials = new Material[1];
        CopyMaskSets(SkinSystem.DefaultShaderMaskSets, ref ShaderMaskSets);
        CopyMaskSets(SkinSystem.DefaultShaderMaskSets, ref _shaderMaskSetsBlended);

        // This array is sized six here. CopyParameters copies exactly the destination length, 6 *
        // 4 = 24 bytes.
        EditorUsedMaskBitMasks = new int[6];
        EditorFoldedMasks = new bool[24];
        EditorMaskNames = new string[24];

        for (int i = 0; i < 24; ++i)
        {
            // Names repeat per set by channel: index 5 gets "Mask G" because 5 % 4 is 1.
            EditorMaskNames[i] = "Mask " + SkinSystem.GetColorMaskName(i % 4);
        }

        //Skin shader params
        Mode = ComplexDetailMode.OnlyUV;
        UsedUv = 0;

        MainMaskOverride = new bool[24];

        EditorBaseIsmirId = -1;
        EditorBaseMidlandId = -1;
        EditorBaseSangmarId = -1;
        EditorBaseNeutralId = -1;
    }

    /// <summary>
    ///     Applies blending to Shader Mask Sets. Some parameters
    ///     are being overridden by MainMaskOverride param.
    /// </summary>
    public Vector4[] BlendWithBase(SkinData baseSkin)
    {
        return BlendWithBase(baseSkin.ShaderMaskSets);
    }

    /// <summary>
    /// The method starts from a copy of this skin's sets. For every mask whose MainMaskOverride
    /// flag is false, it takes the base's color, the base's gloss, and that mask's component of
    /// both alpha rows. For example, i = 6 is set 1, channel 2, so entries 12 and 17 are copied,
    /// plus the z components of entries 14 and 19. The base array needs at least 60 entries.
    /// </summary>
    public Vector4[] BlendWithBase(Vector4[] baseSkinShaderMaskSets)
    {
        CopyMaskSets(ShaderMaskSets, ref _shaderMaskSetsBlended);

        for (int i = 0; i < 24; ++i)
        {
            if (MainMaskOverride[i] == false)
            {
                int indexColorForMask = (i / 4) * 10 + (i % 4);
                _shaderMaskSetsBlended[indexColorForMask] = baseSkinShaderMaskSets[indexColorForMask];

                int indexAlphasForMask = (i / 4) * 10 + 4;
                // Vector4 is a struct, so the alpha row is changed in a local and only the
                // write-back stores it. The other three channels keep this skin's values.
                Vector4 alphasCurrent = _shaderMaskSetsBlended[indexAlphasForMask];
                Vector4 alphasBase = baseSkinShaderMaskSets[indexAlphasForMask];
                switch (i % 4)
                {
                    case 0:
                        alphasCurrent.x = alphasBase.x;
                        break;
                    case 1:
                        alphasCurrent.y = alphasBase.y;
                        break;
                    case 2:
                        alphasCurrent.z = alphasBase.z;
                        break;
                    case 3:
                        alphasCurrent.w = alphasBase.w;
                        break;
                }
                _shaderMaskSetsBlended[indexAlphasForMask] = alphasCurrent;

                int indexGlossForMask = (i / 4) * 10 + (i % 4) + 5;
                _shaderMaskSetsBlended[indexGlossForMask] = baseSkinShaderMaskSets[indexGlossForMask];

                int indexGlossAlphasForMask = (i / 4) * 10 + 9;
                Vector4 alphasGlossCurrent = _shaderMaskSetsBlended[indexGlossAlphasForMask];
                Vector4 alphasGlossBase = baseSkinShaderMaskSets[indexGlossAlphasForMask];
                switch (i % 4)
                {
                    case 0:
                        alphasGlossCurrent.x = alphasGlossBase.x;
                        break;
                    case 1:
                        alphasGlossCurrent.y = alphasGlossBase.y;
                        break;
                    case 2:
                        alphasGlossCurrent.z = alphasGlossBase.z;
                        break;
                    case 3:
                        alphasGlossCurrent.w = alphasGlossBase.w;
                        break;
                }
                _shaderMaskSetsBlended[indexGlossAlphasForMask] = alphasGlossCurrent;
            }
        }

        return _shaderMaskSetsBlended;
    }

    #endregion

    #region Editor Utilities

    public string GetTypeName()
    {
        // Labels end in a space so they can prefix a name. Main gets none, and any unlisted value
        // gets the unknown label.
        switch (Type)
        {
            case SkinType.Main:
                return string.Empty;
            case SkinType.BaseNeutral:
                return "(Neutral) ";
            case SkinType.BaseMidland:
                return "(Midland) ";
            case SkinType.BaseIsmir:
                return "(Ismir) ";
            case SkinType.BaseSangmar:
                return "(Sangmar) ";
            default:
                return "(Unknown type) ";
        }
    }
    #endregion

    #region Copy Utilities

    /// <summary>
    /// Arrays are rebuilt or block-copied, so the two skins share no arrays afterwards, but they
    /// share materials and MaskTexture. Buffer.BlockCopy counts bytes: one per bool and four per
    /// int, hence the * 4. It throws if a source is shorter than that count.
    /// </summary>
    public void CopyParameters(SkinData toCopy, bool copyId)
    {
        if (copyId)
        {
            Id = toCopy.Id;
        }
        Type = toCopy.Type;
        Mode = toCopy.Mode;
        EditorFoldedCompatibleMaterials = toCopy.EditorFoldedCompatibleMaterials;
        EditorName = toCopy.EditorName;
        UsedUv = toCopy.UsedUv;
        MaskTexture = toCopy.MaskTexture;

        CopyMaskSets(toCopy.ShaderMaskSets, ref ShaderMaskSets);

        EditorCompatibleMaterials = new List<Material>(toCopy.EditorCompatibleMaterials.ToList()).ToArray();

        EditorMaskNames = new List<string>(toCopy.EditorMaskNames.ToList()).ToArray();

        Buffer.BlockCopy(toCopy.MainMaskOverride, 0, MainMaskOverride, 0, MainMaskOverride.Length);

        Buffer.BlockCopy(toCopy.EditorUsedMaskBitMasks, 0, EditorUsedMaskBitMasks, 0, EditorUsedMaskBitMasks.Length * 4);
        Buffer.BlockCopy(toCopy.EditorFoldedMasks, 0, EditorFoldedMasks, 0, EditorFoldedMasks.Length);

        EditorBaseIsmirId = toCopy.EditorBaseIsmirId;
        EditorBaseMidlandId = toCopy.EditorBaseMidlandId;
        EditorBaseSangmarId = toCopy.EditorBaseSangmarId;
        EditorBaseNeutralId = toCopy.EditorBaseNeutralId;

        IsDebugDefault = toCopy.IsDebugDefault;
    }
    #endregion
}
