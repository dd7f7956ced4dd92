/*
 * Keeps skins in a serialized ScriptableObject array, together with a counter for handing out Ids
 * and the filter flags an editor list uses. Every add or remove rebuilds the array through a List.
 * Lookups match by Id, with -1 standing for no skin. GetSkinList hands out a new list, which the
 * filter methods narrow by type, material, kind and search text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SkinDatabaseAsset : ScriptableObject
{
    /// <summary>
    /// This field is serialized, so Ids keep rising across saves and removed Ids are not reused.
    /// </summary>
    [SerializeField] int _newId;
    [SerializeField] SkinData[] _skins = new SkinData[] {};

    public int EditorUnfoldedSkin = -1;
    public bool EditorUnfoldedBaseSkinList;
    public bool EditorShowOnlyCompatibleSkins = true;
    public bool EditorShowOnlyBaseSkins;
    public bool EditorShowOnlyMainSkins;

    public int GetNewId()
    {
        // Post-increment returns the current value and then advances: with _newId at 4, the call
        // returns 4 and leaves 5.
        return _newId++;
    }

    /// <summary>
    ///     Adds new skin to Database
    /// </summary>
    /// <param name="skin"></param>
    public void AddSkin(SkinData skin)
    {
        List<SkinData> skinsList = _skins.ToList();
        // Any Id the skin already had is overwritten.
        skin.Id = GetNewId();
        skinsList.Add(skin);
        _skins = skinsList.ToArray();
    }

    /// <summary>
    ///     Removes skin from Database
    /// </summary>
    /// <param name="skin"></param>
    public void RemoveSkin(SkinData skin)
    {
        List<SkinData> skinsList = _skins.ToList();
        // Only the first skin with a matching Id is removed. If there is no match, the array is
        // left unchanged.
        for (int i = 0; i < skinsList.Count; ++i)
        {
            if (skinsList[i].Id == skin.Id)
            {
                skinsList.RemoveAt(i);
                break;
            }
        }
        _skins = skinsList.ToArray();
    }

    public void RemoveSkin(int index)
    {
        List<SkinData> skinsList = _skins.ToList();
        // An index outside the array makes RemoveAt throw.
        skinsList.RemoveAt(index);
        _skins = skinsList.ToArray();
    }

    public void RemoveAllSkins()
    {
        _skins = new SkinData[0];
    }

    /// <summary>
    ///     Gets Skin data at certain index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public SkinData GetSkin(int index)
    {
        return _skins[index];
    }

    /// <summary>
    ///     Gets amount of skins stored
    /// </summary>
    /// <returns></returns>
    public int GetSkinCount()
    {
        return _skins.Length;
    }

    public List<SkinData> GetSkinList()
    {
        // Changing this list leaves the database alone, but its SkinData objects are the stored
        // ones.
        return new List<SkinData>(_skins.ToList());
    }
    
    public List<SkinData> GetTypeSkinDataList(List<SkinData> skinList, SkinType type, string searchString = "", Material mat = null)
    {
        if (mat == null)
        {
            return skinList.FindAll(x => x != null && x.GetSkinType() == type && CheckSearchConditions(x, searchString));
        }

        return skinList.FindAll(x => x != null && x.GetSkinType() == type && CheckSearchConditions(x, searchString) && x.EditorCompatibleMaterials.Contains(mat));
    }

    public bool CheckFilterConditions(SkinData skin, Material mat)
    {
        // Compatibility is checked only when a material is given. With both the base-only and
        // main-only flags set, a skin must pass both checks.
        if (EditorShowOnlyCompatibleSkins && mat != null && !skin.EditorCompatibleMaterials.Contains(mat))
        {
            return false;
        }

        if (EditorShowOnlyBaseSkins && !skin.IsSkinBase())
        {
            return false;
        }

        if (EditorShowOnlyMainSkins && !skin.IsSkinMain())
        {
            return false;
        }

        return true;
    }

    public bool CheckSearchConditions(SkinData skin, string searchString)
    {
        // The name and type label are lowercased, but searchString is used as given. An empty or
        // null search matches every skin.
        if (string.IsNullOrEmpty(searchString) || skin.EditorName.ToLower().Contains(searchString) || skin.GetTypeName().ToLower().Contains(searchString))
        {
            return true;
        }

        return false;
    }

    public List<SkinData> GetSkinDataList(List<SkinData> skinList, string searchString = "", Material mat = null)
    {
        return skinList.FindAll(x => x != null && CheckFilterConditions(x, mat) && CheckSearchConditions(x, searchString));
    }

    /// <summary>
    ///     Tries to find skin with given id, returns null if not found
    /// </summary>
    /// <param name="skin"></param>
    /// <returns></returns>
    public SkinData FindSkin(SkinData skin)
    {
        SkinData returnSkin = null;
        List<SkinData> skinsList = _skins.ToList();
        for (int i = 0; i < skinsList.Count; ++i)
        {
            if (skinsList[i].Id == skin.Id)
            {
                returnSkin = skinsList[i];
                break;
            }
        }
        return returnSkin;
    }

    /// <summary>
    ///     Returns index of a skin in database with given id.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetSkinIndex(int id)
    {
        List<SkinData> skinsList = _skins.ToList();
        for (var i = 0; i < skinsList.Count; ++i)
        {
            if (skinsList[i].Id == id)
            {
                return i;
            }
        }
        // Returns -1 when no skin has this Id.
        return -1;
    }

    public SkinData FindSkin(int id)
    {
        // -1 is the unset Id, so it returns null at once. Otherwise it returns the first match, or
        // null.
        if (id == -1)
        {
            return null;
        }

        SkinData returnSkin = null;
        List<SkinData> skinsList = _skins.ToList();
        for (int i = 0; i < skinsList.Count; ++i)
        {
            if (skinsList[i].Id == id)
            {
                returnSkin = skinsList[i];
                break;
            }
        }
        return returnSkin;
    }
}
