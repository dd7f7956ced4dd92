/*
 * Indexes a serialized list of equipment prefabs by object name, so equipment can be fetched by
 * key with an optional female variant. Setup must run before either lookup because it builds both
 * dictionaries. GetEquipmentGameObject reads NameToPrefab, and GetEquipmentPrefab reads
 * NameToPrefabEq, which holds only prefabs that carry an EquipmentPrefab component.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentCache : MonoBehaviour
{
    public const string WomanSuffix = "_female";

    public List<GameObject> Prefabs;
    public List<EquipmentPrefab> PrefabsAsEq;
    public Dictionary<string, GameObject> NameToPrefab;
    public Dictionary<string, EquipmentPrefab> NameToPrefabEq;

    /// <summary>
    /// Returns false as soon as any entry in Prefabs is null; an empty list counts as valid.
    /// </summary>
    public bool Validate
    {
        get
        {
            for (int i = 0; i < Prefabs.Count; i++)
            {
                if (Prefabs[i] == null)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public void Setup(bool offline = false)
    {
        NameToPrefab = new Dictionary<string, GameObject>();
        NameToPrefabEq = new Dictionary<string, EquipmentPrefab>();

        for (int i = 0; i < Prefabs.Count; i++)
        {
            EquipmentPrefab eqPrefab = Prefabs[i].GetComponent<EquipmentPrefab>();

            if (eqPrefab != null)
            {
                PrefabsAsEq.Add(eqPrefab);
            }

            // The first prefab with a given name wins. Later ones are logged and left out of both
            // dictionaries, although their component has already been appended to PrefabsAsEq.
            if (!NameToPrefab.ContainsKey(Prefabs[i].name))
            {
                NameToPrefab.Add(Prefabs[i].name, Prefabs[i]);
                if (eqPrefab != null)
                {
                    NameToPrefabEq.Add(Prefabs[i].name, eqPrefab);
                }
            }
            else
            {
                Debug.LogErrorFormat("duplicate entry in EquipmentCache: {0}", Prefabs[i].name);
            }
        }
    }

    public GameObject GetEquipmentGameObject(string key, bool woman)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }
        GameObject ret;
        // A female request first tries the key plus WomanSuffix, so "helmet" becomes
        // "helmet_female", and then falls back to the plain key.
        if (woman && NameToPrefab.TryGetValue(string.Format("{0}{1}", key, WomanSuffix), out ret))
        {
            return ret;
        }
        if (NameToPrefab.TryGetValue(key, out ret))
        {
            return ret;
        }

        // On a miss the out value is null, so null is returned after the error is logged.
        Debug.LogErrorFormat("Missing prefab in cache: {0}", key);
        return ret;
    }

    public EquipmentPrefab GetEquipmentPrefab(string key, bool woman)
    {
        if (string.IsNullOrEmpty(key))
        {
            return null;
        }
        EquipmentPrefab ret;
        if (woman && NameToPrefabEq.TryGetValue(string.Format("{0}{1}", key, WomanSuffix), out ret))
        {
            return ret;
        }
        if (NameToPrefabEq.TryGetValue(key, out ret))
        {
            return ret;
        }

        Debug.LogErrorFormat("Missing prefab in cache: {0}", key);
        return ret;
    }
}
