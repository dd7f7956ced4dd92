/*
 * Keeps the bone transforms of a character rig and looks them up by name. UpdateManager rebuilds
 * the bone array from the child named rig_01 and clears the cached dictionary, which the Bones
 * property rebuilds on next use. GetBone reads through that dictionary, and EquipPrefab passes the
 * whole array to EquipmentPrefab.EquipPrefab with this transform as parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class RigReferencesManager : MonoBehaviour
{
    [SerializeField] private Transform[] _rigBones;

    /// <summary>
    /// Has the same value as EquipmentReferences.RigName but is kept as a separate constant.
    /// </summary>
    private const string RigName = "rig_01";

    public Transform[] RigBones {
        get { return _rigBones; } 
    }

    /// <summary>
    /// Built lazily from _rigBones on first access and rebuilt after UpdateManager
    /// replaces the bones.
    /// </summary>
    private Dictionary<string, Transform> Bones
    {
        get
        {
            if (_rigBonesDictionary == null)
            {
                _rigBonesDictionary = new Dictionary<string, Transform>();

                for (int i = 0; i < _rigBones.Length; i++)
                {
                    // Bone names must be unique, because Dictionary.Add throws on a duplicate
                    // name.
                    _rigBonesDictionary.Add(_rigBones[i].name, _rigBones[i]);
                }
            }

            return _rigBonesDictionary;
        }
    }

    private Dictionary<string, Transform> _rigBonesDictionary;

    public Transform GetBone(string boneName)
    {
        // An unknown name throws KeyNotFoundException; the null check below only catches bones
        // that are in the dictionary but null or destroyed.
        Transform _bone = Bones[boneName];

        if (_bone == null)
        {
            Debug.Log("Transform was null for " + boneName + " object " + name + " root " + transform.root.name);
        }

        return _bone;
    }

    /// <summary>
    /// Przy aktualizowaniu obiekt musi mieć rig.
    /// </summary>
    public void UpdateManager()
    {
        Transform rig = null;
        

        var _childrenObjects = gameObject.GetComponentsInChildren<Transform>(true);
		foreach (var _childrenObject in _childrenObjects)
        {
            
            // Takes the first transform found with that name, counting this object and inactive
            // children.
            if (_childrenObject.name == RigName)
            {
                rig = _childrenObject;
                break;
            }
        }

        if (rig != null)
        {
            Transform[] bonesTransformsWithJunkFromModel = rig.gameObject.GetComponentsInChildren<Transform>(true);
            List<Transform> bonesTransforms = new List<Transform>();


            foreach (Transform boneTransform in bonesTransformsWithJunkFromModel)
            {
                // A transform whose GameObject has only its Transform component counts as a bone;
                // objects that carry renderers or other components are left out.
                if (boneTransform.gameObject.GetComponents<Component>().Length == 1)
                {
                    bonesTransforms.Add(boneTransform);
                }
            }

            _rigBones = bonesTransforms.ToArray();
            _rigBonesDictionary = null;
        }
        else
        {
            Debug.LogError(string.Format("Obiekt {0} nie ma riga.", name));
        }
    }

    /// <param name="prefabReferences"></param>
    public void EquipPrefab(EquipmentPrefab prefabReferences)
    {
        prefabReferences.EquipPrefab(_rigBones, transform);
    }
}
