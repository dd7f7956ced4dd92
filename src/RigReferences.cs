/*
 * Records the bone names of a SkinnedMeshRenderer on this object so that the mesh can later be
 * rebound, by name, to the transforms of another rig. UpdateRigReferences fills the serialized
 * _bones and _rootBone from the current renderer. MatchSkinnedMeshRendererWithRig then looks those
 * names up in a supplied set of rig transforms. An object without a skinned renderer is instead
 * parented to the matched root bone. While rendering, the renderer's world matrix can be pushed
 * into its shared material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class RigReferences : MonoBehaviour
{
    [SerializeField] private int _id;
    
    [SerializeField] private string[] _bones;
    [SerializeField] private string _rootBone;
    [SerializeField] private SkinnedMeshRenderer _smr;

    [SerializeField] private Renderer _renderer;
    
    [SerializeField] private bool _onRenderer;
    [SerializeField] private bool _ownMaterial;
    
    
    public bool IsSimpleMeshWhenOthersAreSMR = false;
    
    /// <summary>
    /// Name-to-transform lookup, cleared and rebuilt on every call to
    /// MatchSkinnedMeshRendererWithRig.
    /// </summary>
    private Dictionary<string, Transform> _rigBones = new Dictionary<string, Transform>();
    
    private List<Material> _materials;

    private List<string> _bonesTemp = new List<string>();


    public int Id { get { return _id; } }

    public void SetId(int id)
    {
        _id = id;
    }

    /// <summary>
    /// Returns a new list on each read, so callers cannot change the serialized array through it.
    /// </summary>
    public List<string> Bones
    {
        get { return new List<string>(_bones); }
    }

    public string RootBone { get { return _rootBone; } }
    public void SetRootBone(string name) { _rootBone = name; }


    
    public SkinnedMeshRenderer ThisSkinnedMeshRenderer { get { return _smr; } private set { _smr = value; } }

    
    
    public Renderer ThisRenderer { get { return _renderer; } private set { _renderer = value; } }
    
    public List<Material> Materials
    {
        get
        {
            // Rebuilt on each read, taking the skinned renderer's shared materials when one is
            // assigned and otherwise those of the plain renderer.
            _materials = new List<Material>(ThisSkinnedMeshRenderer != null ? ThisSkinnedMeshRenderer.sharedMaterials : ThisRenderer.sharedMaterials);
            return _materials;
        }
    }


    public bool OwnMaterial { get { return _ownMaterial; } }
    

    /// <summary>
    /// If there is no skinned renderer or it has no root bone, _bones and _rootBone keep their
    /// earlier values, but ThisRenderer is still refreshed at the end.
    /// </summary>
    public void UpdateRigReferences()
    {
        ThisSkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (ThisSkinnedMeshRenderer != null && ThisSkinnedMeshRenderer.rootBone != null)
        {
            _rootBone = ThisSkinnedMeshRenderer.rootBone.name;
            if (ThisSkinnedMeshRenderer.bones != null)
            {
                // Sized to the renderer's bone array so that index i here matches bone i on the
                // renderer; slots whose bone is null stay null in this pass.
                _bones = new string[ThisSkinnedMeshRenderer.bones.Length];
                for (int i = 0; i < ThisSkinnedMeshRenderer.bones.Length; i++)
                {
                    if (ThisSkinnedMeshRenderer == null)
                    {
                        Debug.LogError(string.Format("Blad w {0} - smr jest nullem", transform.root.name));
                    }
                    else if (_bones == null)
                    {
                        Debug.LogError(string.Format("Blad w {0} - _bones jest nullem", transform.root.name));

                    }
                    else if (ThisSkinnedMeshRenderer.bones == null)
                    {
                        Debug.LogError(string.Format("Blad w {0} - ThisSkinnedMeshRenderer.bones jest nullem", transform.root.name));

                    }
                    else if (ThisSkinnedMeshRenderer.bones[i] == null)
                    {
                        Debug.LogError(string.Format("Blad w {0} - ThisSkinnedMeshRenderer.bones[i] jest nullem", transform.root.name));
                    }
                    else
                    {
                        _bones[i] = ThisSkinnedMeshRenderer.bones[i].name;
                    }
                }
                
                // Null or empty names are stored as empty strings here, so _bones keeps the same
                // length and order as the renderer's bone array.
                _bonesTemp.Clear();
                for (int i = 0; i < _bones.Length; i++)
                {
                    if (!string.IsNullOrEmpty(_bones[i]))
                    {
                        _bonesTemp.Add(_bones[i]);
                    }
                    else
                    {
                        _bonesTemp.Add(string.Empty);
                    }
                }
                _bones = _bonesTemp.ToArray();
            }
            else
            {
                Debug.LogError(string.Format("Obiekt {0} ma wynullowaną listę kości.",name));
            }
        }
        ThisRenderer = GetComponent<Renderer>();
    }
    

    /// <summary>
    /// Uses the _bones names captured earlier by UpdateRigReferences, so those names must already
    /// be recorded.
    /// </summary>
    public void MatchSkinnedMeshRendererWithRig(Transform[] rigBones)
    {
        // Falls back to a fixed root bone name when none has been recorded.
        if (_rootBone == null)
        {
            _rootBone = "bron_hand_R";
        }
        _rigBones.Clear();
        foreach (Transform c in rigBones)
            _rigBones.Add(c.name, c);
        // If the rig has no bone with the root name, the method returns and leaves this object
        // unchanged.
        if (!_rigBones.ContainsKey(_rootBone))
        {
            return;
        }
        //przypisuje kosci

        if ((ThisSkinnedMeshRenderer == null))
        {
            SkinnedMeshRenderer component = GetComponent<SkinnedMeshRenderer>();
            if (component != null)
            {
                ThisSkinnedMeshRenderer = component;
            }
            else
            {
                // With no skinned renderer, the object is attached rigidly to the root bone:
                // worldPositionStays is false, and the local position and rotation are zeroed.
                transform.SetParent(_rigBones[_rootBone],false);
                transform.localPosition = Vector3.zero;
                transform.localEulerAngles = Vector3.zero;
                return;
            }
        }
        ThisSkinnedMeshRenderer.rootBone = _rigBones[_rootBone];
        // A missing bone leaves a null slot but keeps the index alignment; for example, names [a,
        // x, b] with x missing give [A, null, B].
        Transform[] newBones = new Transform[_bones.Length];
        for (int i = 0; i < _bones.Length; i++)
        {
            if (!_rigBones.ContainsKey(_bones[i]))
            {
                Debug.Log(string.Format("Obiekt: {0}, brakująca kość: {1}",gameObject.name,_bones[i]));
                continue;
            }
            newBones[i] = _rigBones[_bones[i]];
        }
        ThisSkinnedMeshRenderer.bones = newBones;
    }

    /// <summary>
    /// Cached shader property id; -1 means it has not been looked up yet.
    /// </summary>
    private int _hairsMaterialId = -1;
    private void OnWillRenderObject()
    {
        if (_onRenderer)
        {
            if (_hairsMaterialId == -1)
            {
                _hairsMaterialId = Shader.PropertyToID("_SkinnedMatrix");
            }

            // Writes to the shared material, so every renderer using that material sees the matrix
            // set here.
            ThisSkinnedMeshRenderer.sharedMaterial.SetMatrix(_hairsMaterialId, ThisSkinnedMeshRenderer.localToWorldMatrix);
        }
    }
}
