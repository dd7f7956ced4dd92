/*
 * Attaches a piece of equipment to a character rig and configures its renderers and skin
 * materials. EquipPrefab either parents a simple mesh under one named bone, or rebinds each
 * skinned renderer to the supplied bones while moving rigid sub-meshes under their own root bones.
 * It then applies race-specific skin data and copies the owning Character's layer. Helper methods
 * maintain the RigsReferences array (UpdateRigsReferencesList, FindSimpleMeshesOnSkinnedMesh),
 * re-create or remove embedded rig objects (BringBackRig, RemoveRigs) and assign skin ids from a
 * container loaded from Resources.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Race = Assets.Scripts.RaceEnum.Race;

public class EquipmentPrefab : MonoBehaviour
{
    public LatternReferences LatternReference;
    public TorchReferences TorchReference;
    public MeshCollider ShieldColliderReference;
    public LODGroup LODGroup;
    
    public string ContainerPath;
    public string SkinName;
    public bool IsSimpleMesh;
    public string SimpleMeshBoneName;
    public CustomPrefabSettings CachedTransformSettings;
    public float BladeLength;
    public Animator Animator;
    public GV.MaterialTypes MaterialType;
    public GV.EquipmentType EquipmentType;
    public GV.EquipmentSpecyficType EquipmentSpecyficType;
    public GV.ItemSize Size;
    public Slot ItemSlot;
    [HideInInspector] public bool IsShort = false;
    [HideInInspector] public FemaleRigUpdater RigUpdater;
    public int Index = 7;
    
    /// <summary>
    /// Assigned only by CreateSkin and exposed read-only through SkinId.
    /// </summary>
    [SerializeField] private int _skinId;
    /// <summary>
    /// FormerlySerializedAs lets values saved under the old field name _rigsReferences still load
    /// into this field.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("_rigsReferences")] public RigReferences[] RigsReferences = new RigReferences[] { };
   
    public List<SkinDataContainer> SkinDataContainers = new List<SkinDataContainer>();

    [HideInInspector]
    public List<BodyParts> CulledBodyParts = new List<BodyParts>();

    [HideInInspector]
    public List<GV.EquipmentParts> CulledEquipmentParts = new List<GV.EquipmentParts>();

    /// <summary>
    /// Filled by FindSimpleMeshesOnSkinnedMesh and read by UnequipSimpleMeshes.
    /// </summary>
    [HideInInspector] public List<RigReferences> SimpleMeshesOnSkinnedMesh = new List<RigReferences>();

    public bool IsItOriginal { get; set; }
    public bool RenderEvenIfIsNotVisible { get; set; }
    /// <summary>
    /// Derived purely from the GameObject name: any name containing "_female" reads as Female, and
    /// everything else reads as Male.
    /// </summary>
    public Gender Gender { get { return name.Contains("_female") ? Gender.Female : Gender.Male; } }
    public int SkinId { get { return _skinId; } }

    public void EquipPrefab(Transform[] rigBones, Transform parent, Race race = Race.None)
    {
        if (IsSimpleMesh)
        {
            Transform effectParent = parent;
            // The loop does not break, so if several bones share SimpleMeshBoneName the last one
            // wins; with no match the mesh stays under parent. An exception on one bone, such as a
            // null entry, is logged and that bone is skipped.
            for (int i = 0; i < rigBones.Length; i++)
            {
                try
                {
                    if (rigBones[i].name == SimpleMeshBoneName)
                    {
                        effectParent = rigBones[i];
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                }
            }
            // Parenting without keeping the world position and then overwriting the local values
            // places the mesh by CachedTransformSettings relative to the chosen bone, wherever it
            // was before.
            transform.SetParent(effectParent, false);
            transform.localPosition = CachedTransformSettings.Position;
            transform.localEulerAngles = CachedTransformSettings.Rotation;
            transform.localScale = CachedTransformSettings.Scale;
        }
        else
        {
            for (int j = 0; j < RigsReferences.Length; j++)
            {
                // Skinned renderers are rebound to the supplied bones. Entries flagged by
                // FindSimpleMeshesOnSkinnedMesh are rigid parts, so they are moved under a bone
                // instead.
                if (RigsReferences[j].IsSimpleMeshWhenOthersAreSMR == false)
                {
                    RigsReferences[j].MatchSkinnedMeshRendererWithRig(rigBones);
                }
                else
                {
                    // The parent bone is looked up for each simple mesh, using its own RootBone.
                    Transform simpleMeshParent = parent;
                    for (int i = 0; i < rigBones.Length; i++)
                    {
                        try
                        {
                            if (rigBones[i].name == RigsReferences[j].RootBone)
                            {
                                simpleMeshParent = rigBones[i];
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.Log(e);
                        }
                    }

                    // The part keeps its local offset, which is now measured from the matched
                    // bone.
                    Vector3 localPosition = RigsReferences[j].transform.localPosition;
                    RigsReferences[j].transform.SetParent(simpleMeshParent, false);
                    RigsReferences[j].transform.localPosition = localPosition;
                }
            }
            // Only the root goes under parent here; the skinned parts are driven by the bones they
            // were bound to.
            transform.SetParent(parent, false);
        }
        // SetSkindatas edits the renderers' shared materials, so it runs after binding, once
        // RigsReferences is in its final place.
        SetSkindatas(race);

        // GetComponentInParent walks up from the current parent, so this lookup must follow the
        // reparenting above. If no Character is found, the layers are left unchanged.
        var _duplicateSlot = this.GetComponentInParent<Character>();

        if (_duplicateSlot != null)
        {
            SetLayerForAllChildren(transform, _duplicateSlot.gameObject.layer);
        }
    }

    private void SetLayerForAllChildren(Transform myTransform, int newLayer)
    {
        // Passing true means inactive children also get the new layer.
        Transform[] _transforms = myTransform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < _transforms.Length; i++)
        {
            _transforms[i].gameObject.layer = newLayer;
        }
    }
    
    /// <summary>
    /// Gives every renderer below this object a RigReferences, refreshes each one, and then
    /// reorders the array so that entries without OwnMaterial come first.
    /// </summary>
    public void UpdateRigsReferencesList()
    {
        // This search skips inactive objects, so their renderers get no new RigReferences. The
        // later search passes true, so existing RigReferences on inactive objects are still
        // collected.
        var _renderersInMesh = GetComponentsInChildren<Renderer>();
        for (var index = 0; index < _renderersInMesh.Length; index++)
        {
            var _renderer = _renderersInMesh[index];
            var _rigReference = _renderer.gameObject.GetComponent<RigReferences>();

            if (_rigReference == null)
            {
                _renderer.gameObject.AddComponent<RigReferences>();
            }
        }

        RigsReferences = GetComponentsInChildren<RigReferences>(true);


        for (var index = 0; index < RigsReferences.Length; index++)
        {
            var _rigReference = RigsReferences[index];
            _rigReference.UpdateRigReferences();
        }

        // Entries without OwnMaterial are inserted at index 0 one by one, so they end up in
        // reverse hierarchy order. For example, A(own) B C(own) D becomes [D, B, A, C].
        var _rigReferences = new List<RigReferences>();
        
        for (int i = 0; i < RigsReferences.Length; i++)
        {
            if (RigsReferences[i].OwnMaterial)
            {
                _rigReferences.Add(RigsReferences[i]);
            }
            else
            {
                _rigReferences.Insert(0, RigsReferences[i]);
            }
        }

        LODGroup = GetComponent<LODGroup>();
        RigsReferences = _rigReferences.ToArray();
    }
    
    /// <summary>
    /// Instantiates the rig from StaticTagFinder.EquipmentReferences, so its RigPrefab must already
    /// be set, as EquipmentReferences.Setup does. The copy is renamed to RigName so that GetRigs
    /// and RemoveRigs can find it.
    /// </summary>
    public void BringBackRig()
    {
        var _equipmentReferences = StaticTagFinder.EquipmentReferences;
        GameObject _rigPrefab = Instantiate(_equipmentReferences.RigPrefab);
        _rigPrefab.name = EquipmentReferences.RigName;
        _rigPrefab.transform.SetParent(transform, false);

        var _transforms = _rigPrefab.GetComponentsInChildren<Transform>(true);
        // Each renderer is bound to the new rig's transforms, with inactive transforms included.
        for (int i = 0; i < RigsReferences.Length; i++)
        {
            RigsReferences[i].MatchSkinnedMeshRendererWithRig(_transforms);
        }

        _rigPrefab.transform.localScale = Vector3.one;
        _rigPrefab.transform.localPosition = Vector3.zero;
        // eulerAngles is world-space, unlike the local scale and position above, so the default
        // rotation is absolute whatever this object's orientation is.
        _rigPrefab.transform.eulerAngles = EquipmentReferences.RigDefaultRotation;
        
        // Turning the object off and on again runs its components' OnDisable and OnEnable after
        // the rebinding.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Nie modyfikuje listy z referencjami. Po wykonaniu tej metody należy wykonać UpdateRigsReferencesList i Clear w skinn renderach
    /// </summary>
    public void RemoveRigs()
    {
        // DestroyImmediate removes each rig object at once, so a following GetRigs or
        // UpdateRigsReferencesList no longer sees it.
        var _rigs = GetRigs();
        if (_rigs != null && _rigs.Length > 0)
        {
            for (int i = 0; i < _rigs.Length; i++)
            {
                DestroyImmediate(_rigs[i].gameObject);
            }
        }
    }
    
    public Transform[] GetRigs()
    {
        // Inactive children are skipped, so an inactive rig is neither returned nor removed. The
        // method returns null, not an empty array, when no transform is named RigName.
        var _transforms = transform.GetComponentsInChildren<Transform>();
        
        List<Transform> _rigs = null;
        
        for (int i = 0; i < _transforms.Length; i++)
        {
            if (_transforms[i].name == EquipmentReferences.RigName)
            {
                if (_rigs == null) _rigs = new List<Transform>();
                _rigs.Add(_transforms[i]);
            }
        }
       
        if (_rigs == null) return null;
        
        return _rigs.ToArray();
    }
    
    /// <summary>
    /// Flags every RigReferences that has no skinned renderer as a rigid part and lists it, but
    /// only when at least one other entry does have a skinned renderer. If none has one, all flags
    /// are cleared and the list is emptied. The method does nothing when IsSimpleMesh is set.
    /// </summary>
    public void FindSimpleMeshesOnSkinnedMesh()
    {
        if (IsSimpleMesh == false)
        {
            bool _atLeastOneIsNotSimpleMeshWhenOthersAreSMR = false;
            for (int j = 0; j < RigsReferences.Length; j++)
            {
                if (RigsReferences[j].ThisSkinnedMeshRenderer == null)
                {
                    SimpleMeshesOnSkinnedMesh.Add(RigsReferences[j]);
                    RigsReferences[j].IsSimpleMeshWhenOthersAreSMR = true;
                }
                else
                {
                    _atLeastOneIsNotSimpleMeshWhenOthersAreSMR = true;
                }
            }
            if (_atLeastOneIsNotSimpleMeshWhenOthersAreSMR == false)
            {
                for (int i = 0; i < RigsReferences.Length; i++)
                {
                    RigsReferences[i].IsSimpleMeshWhenOthersAreSMR = false;
                }

                SimpleMeshesOnSkinnedMesh.Clear();
            }
        }
    }

    /// <summary>
    /// Moves the listed rigid parts back under this object, undoing the bone parenting done in
    /// EquipPrefab. This SetParent keeps their world position.
    /// </summary>
    public void UnequipSimpleMeshes()
    {
        for (int i = 0; i < SimpleMeshesOnSkinnedMesh.Count; i++)
        {
            SimpleMeshesOnSkinnedMesh[i].transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Reads only entry 0, so RigsReferences must not be empty. After UpdateRigsReferencesList,
    /// that entry is the last non-OwnMaterial renderer in hierarchy order whenever one exists.
    /// </summary>
    public Material GetFirstMaterial()
    {
        if (IsSimpleMesh)
        {
            return RigsReferences[0].ThisRenderer.sharedMaterial;
        }
        else
        {
            return RigsReferences[0].ThisSkinnedMeshRenderer.sharedMaterial;
        }
    }

    /// <summary>
    /// Sets sharedMaterial, so no per-renderer material instance is created. Simple meshes use the
    /// plain renderer and the others use the skinned one.
    /// </summary>
    public void ApplyMaterialForAllRenderers(Material material)
    {
        if (IsSimpleMesh)
        {
            for (int i = 0; i < RigsReferences.Length; i++)
            {
                RigsReferences[i].ThisRenderer.sharedMaterial = material;
            }
        }
        else
        {
            for (int i = 0; i < RigsReferences.Length; i++)
            {
                RigsReferences[i].ThisSkinnedMeshRenderer.sharedMaterial = material;
            }
        }
    }

    /// <summary>
    /// Loads the id container from Resources by name on each call and takes its FreeId.
    /// GetNextSkinId reads GetNextIdWithoutChangingIt instead.
    /// </summary>
    public void CreateSkin(string skinName, string containerPath)
    {
        SkinsIdsContainter _skinsIdsContainter = Resources.Load<SkinsIdsContainter>("SkinsIdsContainter");
        _skinId = _skinsIdsContainter.FreeId;
        ContainerPath = containerPath;
        SkinName = skinName;
    }

    public int GetNextSkinId()
    {
        SkinsIdsContainter _skinsIdsContainter = Resources.Load<SkinsIdsContainter>("SkinsIdsContainter");
        return _skinsIdsContainter.GetNextIdWithoutChangingIt;
    }

    /// <summary>
    /// For each container, the method resets the current material's detail settings and picks race
    /// data: Ismir, Midland and AzebianEmpire have their own data, while every other value, such as
    /// Logres or None, uses the neutral data. It then swaps in a copy of the material and writes
    /// that copy into the listed renderer slots.
    /// </summary>
    private void SetSkindatas(Race race)
    {
        if(SkinDataContainers.Count > 0)
        {
            for (int i = 0; i < SkinDataContainers.Count; i++)
            {
                var _skinDataContainer = SkinDataContainers[i];
                var _mainData = _skinDataContainer.MainSkindata;

                SkinSystem.ResetComplexDetailToDefault(_skinDataContainer.Material);
                SkinData _skin = null;
                switch(race)
                {
                    case Race.Ismir:
                        _skin = _skinDataContainer.IsmirSkindata;
                        break;
                    case Race.Midland:
                        _skin = _skinDataContainer.MidlandSkindata;
                        break;
                    case Race.AzebianEmpire:
                        _skin = _skinDataContainer.AzebSkindata;
                        break;
                    case Race.None:
                    default:
                        _skin = _skinDataContainer.NeutralSkindata;
                        break;
                }
                // The container's Material field is replaced by the copy, so a later call resets
                // and copies the previous copy rather than the starting material.
                _skinDataContainer.Material = Instantiate(_skinDataContainer.Material);
                SkinSystem.SetComplexDetailMaterialKeywords(_skinDataContainer.Material, _mainData);
                if(_skinDataContainer.MaskTexture != null)
                {
                    _skinDataContainer.Material.SetTexture("_ComplexDetailMaskMap", _skinDataContainer.MaskTexture);
                }
                // Without race data the main mask sets are used as they are; otherwise they are
                // blended with the race's sets through BlendWithBase.
                _skinDataContainer.Material.SetVectorArray("_ComplexDetailMainData",_skin == null?_mainData.ShaderMaskSets:
                     _mainData.BlendWithBase(_skin.ShaderMaskSets));
                _skinDataContainer.Material.SetFloat("_ComplexDetailUV", _mainData.UsedUv);
                var _vector = _skinDataContainer.Material.GetVectorArray("_ComplexDetailMainData");
                // SharedMaterialsIndexes runs parallel to RigsReferences: entry j lists the
                // material slots of renderer j to replace, so the order set by
                // UpdateRigsReferencesList matters. Null or empty entries leave that renderer
                // untouched.
                for (int j = 0; j < _skinDataContainer.SharedMaterialsIndexes.Length; j++)
                {
                    var _sharedMaterialsIndexes = _skinDataContainer.SharedMaterialsIndexes[j];
                    if (_sharedMaterialsIndexes != null && _sharedMaterialsIndexes.Indexes.Count > 0)
                    {
                        // sharedMaterials returns a copy of the array, so the edited array must be
                        // assigned back for the change to take effect.
                        var _sharedMaterials = RigsReferences[j].ThisRenderer.sharedMaterials;
                        for (int k = 0; k < _sharedMaterialsIndexes.Indexes.Count; k++)
                        {
                            _sharedMaterials[_sharedMaterialsIndexes.Indexes[k]] = _skinDataContainer.Material;
                        }
                        RigsReferences[j].ThisRenderer.sharedMaterials = _sharedMaterials;
                    }
                }
            }
        }
    }
}
