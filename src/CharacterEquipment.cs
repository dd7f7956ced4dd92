/*
 * Dresses a skinned character by instantiating equipment prefabs onto its rig bones, one per slot
 * in EquippedObjects, and keeps the per-character body and head materials in step with what that
 * gear covers. Most equipping goes through Equip. The set, reequip and override helpers call Equip
 * and UnEquip, while heads go through SetHead and live outside the slot list. Each item's
 * CulledBodyParts adjusts reference counters, and those counters drive shader vertex masks and
 * hide hair, beard or whole items. Initialize must run first, since it builds the material copies
 * and the bone-name lookup; SetCulling calls it on demand otherwise. The OnState methods, driven
 * by character states, show, hide and reposition the weapon, shield and bow extras.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using Object = UnityEngine.Object;

public class CharacterEquipment:MonoBehaviour 
{
    public const string WomanSuffix = "_female";
    /// <summary>
    /// Shared source materials; Initialize makes per-character copies with new Material, so mask
    /// values written later only change this character.
    /// </summary>
    public Material OryginalMaleBodyMaterial;
    public Material OryginalMaleHeadMaterial;
    public Material OryginalFemaleBodyMaterial;
    public Material OryginalFemaleHeadMaterial;
    /// <summary>
    /// Per-character copies: the body and head ones receive the culling masks, while head, hair and
    /// beard copies are rebuilt each time that part changes.
    /// </summary>
    public Material InstantiatedBodyMaterial;
    public Material InstantiatedHeadMaterial;
    public Material InstantiatedHairMaterial;
    public Material InstantiatedBeardMaterial;
    
    /// <summary>
    /// Bones every equipped prefab binds to; Initialize also indexes them by name, so the names
    /// must be unique or the dictionary Add throws.
    /// </summary>
    public Transform[] PlayerRigBones;
    public EquipmentPrefab Head;
    public EquipmentPrefab Body;
    public EquipmentPrefab FemaleHead;
    public EquipmentPrefab FemaleBody;
    public EquipmentPrefab MaleHead;
    public EquipmentPrefab MaleBody;
    public Animator Animator;
    public RuntimeAnimatorController TempRuntimeController;
    public Renderer FakeSmr;
    /// <summary>
    /// Indexed by (int)Slot; the 17 null entries cover indices 0 to 16. The members below read
    /// index 9 as the weapon, 8 as the shield, 10 as the beard and 15 as the hair.
    /// </summary>
    public List<EquipmentPrefab> EquippedObjects = new List<EquipmentPrefab> { null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null };
    [System.NonSerialized]
    public bool Initialized;
    /// <summary>
    /// Raised by Equip with the new item's types whenever its EquipmentType shares a bit with
    /// WEAPON.
    /// </summary>
    public event System.Action<GV.EquipmentType,GV.EquipmentSpecyficType> OnWeaponChanged;
    /// <summary>
    /// Filled by Initialize; the shield, quiver and right-hand lookups by bone name throw if it is
    /// missing or lacks that name.
    /// </summary>
    protected Dictionary<string, Transform> RigBonesDictionary;
    protected Transform MyTransform;
    public bool Female;
	
	//Dirty, but quick
	public GV.EquipmentSpecyficType WeaponSpecyficType
	{
        get
        {
            // An empty weapon slot reads as None, so callers can test the type without a null
            // check; SetArmedState relies on this before touching Weapon.
            return EquippedObjects[9] == null ? GV.EquipmentSpecyficType.None : EquippedObjects[9].EquipmentSpecyficType;
		}
	}
    public GV.EquipmentType WeaponType { get { return EquippedObjects[9] == null ? GV.EquipmentType.None : EquippedObjects[9].EquipmentType; } }
    public EquipmentPrefab Weapon {get { return EquippedObjects[9]; }}
    public EquipmentPrefab Shield { get { return EquippedObjects[8]; } }

    /// <summary>
    /// Twelve mask flags in three Vector4s, one component per culled body part, rewritten in place
    /// by SetCulling and pushed to the materials.
    /// </summary>
    private readonly Troika<Vector4, Vector4, Vector4> _vertexMasks = new Troika<Vector4, Vector4, Vector4>(Vector4.zero, Vector4.zero, Vector4.zero);
    /// <summary>
    /// Reference counts keyed 0 to 20: keys 0 to 12 are body parts and keys 13 to 20 are item slots
    /// hidden by other gear. A part stays culled while its count is above zero, so both items
    /// culling the same part must be removed before it shows again.
    /// </summary>
    private readonly Dictionary<int, int> _cullingQueue = new Dictionary<int, int>()
    { {0, 0}, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 }, { 5, 0}, { 6, 0 }, { 7, 0 }, { 8, 0 }, { 9, 0 }, {10, 0 }, {11 ,0 }, { 12, 0 }, { 13, 0 }, { 14, 0 }, { 15, 0 }, { 16, 0 },{ 17, 0 }, { 18, 0 }, { 19 , 0 }, { 20 , 0 } };
    /// <summary>
    /// Bow extras created by EquipSpecificPrefab and destroyed when a bow is unequipped; both are
    /// null while no bow is held.
    /// </summary>
    private GameObject _quiverInstance;
    private GameObject _arrowInstance;

    /// <summary>
    /// Set on every Equip through ManageStates and cleared by OnStateUpdate in the Disarmed state
    /// after it reapplies the disarmed visibility once.
    /// </summary>
    private bool _reequiped;
     
	/// <summary>
	/// Last visibility the Hairs and Beard culling cases chose; SetHair, SetBeard and beard equips
	/// read these flags, so newly added hair or a new beard matches whatever already culls it.
	/// </summary>
	private bool _hairsEnabled = true;
    private bool _beardEnabled = true;

    /// <summary>
    /// Maps a slot to the name of the item shown before an override and is created on first use; an
    /// empty string records an empty slot.
    /// </summary>
    private Dictionary<Slot, string> _overridenVisibleParts;
    
    private CharacterEquipmentOld _old;//I can't assume that this thing ISN'T in character prefab...

    /// <summary>
    /// Can run more than once: the IsItOriginal marking is skipped after the first call, but the
    /// materials, the head and the bone lookup are rebuilt on every call.
    /// </summary>
    public virtual void Initialize(Gender gender = Gender.Female)
    {
        MyTransform = transform;
        Female = gender == Gender.Female;

        if (!Initialized)
        {
            if (MaleBody != null)
            {
                // Assumes all four gender parts are assigned whenever MaleBody is.
                MaleBody.IsItOriginal = true;
                MaleHead.IsItOriginal = true;
                FemaleBody.IsItOriginal = true;
                FemaleHead.IsItOriginal = true;
            }
            else
            {
                Debug.Log("Czemu MaleBody jest nullem Marek? " + name);
            }
        }
        if(transform.parent.name.Contains("61"))
        {
            Debug.Log(string.Empty);
        }
	    if (gender == Gender.Male)
        {
            InstantiatedBodyMaterial = new Material(OryginalMaleBodyMaterial);
            InstantiatedHeadMaterial = new Material(OryginalMaleHeadMaterial);
            if (MaleBody != null)
            {
                MaleBody.gameObject.SetActive(true);
                FemaleBody.gameObject.SetActive(false);
                Body = MaleBody;
            }
            // SetHead replaces InstantiatedHeadMaterial with a copy of the loaded head's first
            // material, so the head apply below uses that copy rather than the one created just
            // above.
            Head = SetHead(Resources.Load<EquipmentPrefab>(MaleHead.name));
		}
        else
        {
            InstantiatedBodyMaterial = new Material(OryginalFemaleBodyMaterial); 
            InstantiatedHeadMaterial = new Material(OryginalFemaleHeadMaterial);
            if (FemaleBody != null)
            {
                MaleBody.gameObject.SetActive(false);
                FemaleBody.gameObject.SetActive(true);
                Body = FemaleBody;
            }
            Head = SetHead(Resources.Load<EquipmentPrefab>(FemaleHead.name));
        }

        // Body is whatever the gender branch chose, or its serialized value when that branch's
        // body reference is null.
        Body.ApplyMaterialForAllRenderers(InstantiatedBodyMaterial);
        Head.ApplyMaterialForAllRenderers(InstantiatedHeadMaterial);
		
        RigBonesDictionary = new Dictionary<string, Transform>();
		// Rebuilt from scratch on each call; a duplicate bone name makes Add throw
		// ArgumentException.
		for(int i = 0; i < PlayerRigBones.Length; i++)
		{
			RigBonesDictionary.Add(PlayerRigBones[i].name, PlayerRigBones[i]);
		}
		
        _old = GetComponentInParent<CharacterEquipmentOld>();

        // Set before the culling replay so SetCulling does not call back into Initialize.
        Initialized = true;
        // Only in that scene and without the parent component do items already sitting in the
        // slots get their culling applied, and each call applies it again.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "SiegeMainScene" && _old == null)
        {
            for (int i = 0; i < EquippedObjects.Count; i++)
            {
                if (EquippedObjects[i] != null)
                {
                    SetCulling(EquippedObjects[i].CulledBodyParts, true);
                }
            }
        }
    }
	
	/// <summary>
	/// Removes every child EquipmentPrefab whose type is Head, not only the current Head reference,
	/// and then the current Head itself. Destroy is deferred to the end of the frame, so the old
	/// heads briefly coexist with the one SetHead instantiates next.
	/// </summary>
	private void ManageHead()
	{
        EquipmentPrefab[] cos = GetComponentsInChildren<EquipmentPrefab>();

        for (int i = 0; i < cos.Length; i++)
        {
            if (cos[i].EquipmentType == GV.EquipmentType.Head)
            {
                Destroy(cos[i].gameObject);
            }
        }
    
        if(Head != null)
        { 
		    Destroy(Head.gameObject);
        }
	}
	
	/// <summary>
	/// Heads bypass the slot list and the culling counters; the instance is kept only in Head and
	/// is returned.
	/// </summary>
	public virtual EquipmentPrefab SetHead(EquipmentPrefab resourcesReference)
	{
		ManageHead();

        var EquipmentToEquip = Instantiate(resourcesReference);
        // Instantiate appends "(Clone)" to the name; restoring the prefab name makes later name
        // comparisons and lookups see the prefab name.
        EquipmentToEquip.gameObject.name = resourcesReference.name;

        Head = EquipmentToEquip;

        Head.EquipPrefab(PlayerRigBones, MyTransform, Assets.Scripts.RaceEnum.Race.None);

        // Copied per character from the head's own first material, replacing any head material set
        // earlier.
        InstantiatedHeadMaterial = new Material(Head.GetFirstMaterial());
        Head.ApplyMaterialForAllRenderers(InstantiatedHeadMaterial);
        if (Head.LODGroup != null) Head.LODGroup.RecalculateBounds();


        // The first renderer with a second material supplies one copy, which is then written into
        // index 1 of the material array read from each such renderer.
        Material shirtMat = null;
        for (int i = 0; i < Head.RigsReferences.Length; i++)
        {
            if (Head.RigsReferences[i].ThisSkinnedMeshRenderer.sharedMaterials.Length > 1)
            {
                if (shirtMat == null)
                {
                    shirtMat = new Material(Head.RigsReferences[i].ThisSkinnedMeshRenderer.sharedMaterials[1]);
                }
                Head.RigsReferences[i].ThisSkinnedMeshRenderer.sharedMaterials[1] = shirtMat;
            }
        }
        // Runs after the renderers change so the highlighter picks up the new head.
        UpdateHighlightableRenderers();

        return Head;
    }

    public void UpdateHighlightableRenderers()
    {
        if (_old != null && _old.Character != null && _old.Character.HighlighterReference != null && _old.Character.IsPlayable)
        {
            //we cant wait to awake in EquipmentPrefab due to timing issues, so we need to update it after equipping item
            _old.Character.HighlighterReference.UpdateRenderers(false);
        }
    }
	
	/// <summary>
	/// Equip already builds a beard material when the item's slot is Beard, and the copy made here
	/// then replaces it. Returns null when the name resolves to nothing.
	/// </summary>
	public virtual EquipmentPrefab SetBeard(GameObject resourcesReference)
    {		
        EquipmentPrefab equipmentToEquip = Equip(resourcesReference.name);

        if (equipmentToEquip == null) return null;

        InstantiatedBeardMaterial = new Material(equipmentToEquip.GetFirstMaterial());

        equipmentToEquip.ApplyMaterialForAllRenderers(InstantiatedBeardMaterial);
        if (equipmentToEquip.LODGroup != null) equipmentToEquip.LODGroup.RecalculateBounds();

        // Stays hidden while any worn item culls the beard.
        equipmentToEquip.gameObject.SetActive(_beardEnabled);

        return equipmentToEquip;
    }

    /// <summary>
    /// The head goes first and the beard and hair go last. By the time they are equipped, the
    /// helmet or armour culling has already set _hairsEnabled and _beardEnabled.
    /// </summary>
    public void InitVisibleEquipment(CharacterData data)
    {
        if (data.Head != null)
        {
            Equip(data.Head.name);
        }
        if(data.Helmet != null)
        {
            Equip(data.Helmet.name);
        }
        if (data.Shoulders != null)
        {
            Equip(data.Shoulders.name);
        }
        if (data.Armor != null)
        {
            Equip(data.Armor.name);
        }
        if (data.Legs != null)
        {
            Equip(data.Legs.name);
        }
        if (data.Boots != null)
        {
            Equip(data.Boots.name);
        }
        if (data.Belt != null)
        {
            Equip(data.Belt.name);
        }
        if (data.Cape != null)
        {
            Equip(data.Cape.name);
        }
        if (data.Shield != null)
        {
            Equip(data.Shield.name);
        }
        if (data.Weapon != null)
        {
           Equip(data.Weapon.name);
        }

        if (data.Beard != null)
        {
            SetBeard(data.Beard.gameObject);
        }
        if (data.Hairs != null)
        {
            SetHair(data.Hairs.gameObject);
        }

    }

    /// <summary>
    /// Same flow as SetBeard: equip by name, then build a fresh material copy, and follow
    /// _hairsEnabled so a helmet that culls hair keeps the new hair hidden.
    /// </summary>
    public virtual EquipmentPrefab SetHair(GameObject resourcesReference)
    {
        EquipmentPrefab equipmentToEquip = Equip(resourcesReference.name);

        if (equipmentToEquip == null) return null;

        InstantiatedHairMaterial = new Material(equipmentToEquip.GetFirstMaterial());

        equipmentToEquip.ApplyMaterialForAllRenderers(InstantiatedHairMaterial);
        if (equipmentToEquip.LODGroup != null) equipmentToEquip.LODGroup.RecalculateBounds();

        equipmentToEquip.gameObject.SetActive(_hairsEnabled);

        return equipmentToEquip;
    }

    /// <summary>
    /// Position i of PartsOfTheSet is treated as slot i, so a null entry empties that slot rather
    /// than leaving it as it is. A null set does nothing.
    /// </summary>
    public void EquipSet(EquipmentSet setToBeEquipped)
    {
		if (setToBeEquipped != null) 
		{
			for(int i = 0; i < setToBeEquipped.PartsOfTheSet.Count; i++)
			{
				if(setToBeEquipped.PartsOfTheSet[i] != null)
				{
					Equip(setToBeEquipped.PartsOfTheSet[i].name);
				}
				else
				{
					UnEquip((Slot)i);
                }
			}
		}
	}
    
    /// <summary>
    /// Looks the item up by name in the gender-specific cache, then replaces whatever occupies the
    /// item's own slot; the slot comes from the prefab, not from the caller. Returns the new
    /// instance, or null when the name resolves to nothing.
    /// </summary>
    public virtual EquipmentPrefab Equip(string gameObjectToEquipName, Assets.Scripts.RaceEnum.Race race = Assets.Scripts.RaceEnum.Race.None, bool dontClearInventoryConsistantEq = false)
    {
		var resourceReference = GetEquipmentPrefab(gameObjectToEquipName, Female);

        if(resourceReference == null)
        {
            Debug.Log(string.Format("Tried to instantiate {0} but it's not present in Resources. My name: {1}", gameObjectToEquipName, name));
            return null;
        }

        // Head items skip slots and culling and go through SetHead.
        if (resourceReference.EquipmentType == GV.EquipmentType.Head)
        {
            return SetHead(resourceReference);
        }

		var go         = Instantiate(resourceReference);
		go.gameObject.name = resourceReference.name;
	    var slotIndex = (int) go.ItemSlot;
        // The old item is removed first so its culling counts are released before the new item
        // adds its own. If both items cull Torso, the count goes 1, 0, 1 and the mask stays set.
        UnEquip((Slot)slotIndex, dontClearInventoryConsistantEq);

        EquippedObjects[slotIndex] = go;
        
        // Follows the slot assignment so the Beard and Hairs cases toggle the new occupant if it
        // sits in index 10 or 15.
        SetCulling(EquippedObjects[slotIndex].CulledBodyParts, true);

        go.EquipPrefab(PlayerRigBones, MyTransform, race);

        // For a bow this spawns the quiver and arrow; Weapon already reads the new item here
        // because its slot was filled above.
        EquipSpecificPrefab(go.EquipmentSpecyficType);

        // Marks the change so the next Disarmed update reapplies the disarmed visibility.
        ManageStates();

        //if partially culled (backpack) 
        go.gameObject.SetActive(ShouldBeEnabled((Slot)slotIndex));

	    // Normal equips forget any override record for the slot; overrides pass true so the
	    // original name is kept for a later revert.
	    if (!dontClearInventoryConsistantEq)
	        RemoveInventoryConsistantEquipmentPart((Slot) slotIndex);

        // EquipmentType is tested as bit flags, so any type sharing a bit with WEAPON counts as a
        // weapon change.
        if (go == null || (go.EquipmentType & GV.EquipmentType.WEAPON) != 0)
        {
            if (OnWeaponChanged != null)
            {
                OnWeaponChanged(
                    (go == null ? GV.EquipmentType.None : go.EquipmentType),
                    (go == null ? GV.EquipmentSpecyficType.None : go.EquipmentSpecyficType)
                );
            }
        }

        // Beard items get their own material copy and follow _beardEnabled whichever path equipped
        // them.
        if (go.ItemSlot == Slot.Beard)
        {
            InstantiatedBeardMaterial = new Material(go.GetFirstMaterial());

            go.ApplyMaterialForAllRenderers(InstantiatedBeardMaterial);
            if (go.LODGroup != null) go.LODGroup.RecalculateBounds();

            go.gameObject.SetActive(_beardEnabled);
        }

        UpdateHighlightableRenderers();

        return go;
    }
    
    // Get prefab from cache
    public static EquipmentPrefab GetEquipmentPrefab(string key, bool woman)
    {
        // The woman flag selects the gender variant in the cache. GetComponent yields null when
        // the object has no EquipmentPrefab, which Equip logs and reports by returning null.
        return StaticTagFinder.EquipmentCache.GetEquipmentGameObject(key, woman).GetComponent<EquipmentPrefab>();
    }
	
	/// <summary>
	/// Only records that equipment changed; OnStateUpdate consumes the flag.
	/// </summary>
	protected void ManageStates()
    {
        _reequiped = true;
    }
    
    /// <summary>
    /// Order matters: the bow extras and shield placement are undone and the culling counts
    /// released while the item is still in its slot, then the item is destroyed and the slot
    /// cleared. An empty slot only drops its override record.
    /// </summary>
    public virtual void UnEquip(Slot slot, bool dontClearInventoryConsistantEq = false)
    {
        if (EquippedObjects[(int) slot] != null)
        {
            UnequipSpecyficPrefab(EquippedObjects[(int) slot]);
            SetCulling(EquippedObjects[(int) slot].CulledBodyParts, false);
            EquippedObjects[(int) slot].UnequipSimpleMeshes();
            EquipmentDestroy(EquippedObjects[(int) slot].gameObject);
            EquippedObjects[(int) slot] = null;
		}

        if (!dontClearInventoryConsistantEq)
            RemoveInventoryConsistantEquipmentPart(slot);
	}
    
    /// <summary>
    /// Every declared Slot value is used as a list index, so each value must fall inside
    /// EquippedObjects.
    /// </summary>
    public void UnequipAll()
    {
        var values = (Slot[])System.Enum.GetValues(typeof(Slot));

        for (int i = 0; i < values.Length; i++)
        {
            UnEquip(values[i]);
        }
    }

    /// <summary>
    /// Slot.Null carries the head. An empty name restores the default head for the current gender;
    /// otherwise the head is loaded from Resources rather than from the equipment cache. Other
    /// slots are emptied on an empty name and equipped otherwise, in the dictionary's enumeration
    /// order.
    /// </summary>
    public void Reequip(CharacterBaseData items)
    { 
        foreach (var pair in items.EqNames)
        {
            if(pair.Key == Slot.Null)
            {
                if(string.IsNullOrEmpty(pair.Value))
                {
                    SetHead(Resources.Load<EquipmentPrefab>(Female ? FemaleHead.name : MaleHead.name));
                }
                else
                {
                    SetHead(Resources.Load<EquipmentPrefab>(pair.Value));
                }
            }
            else if(string.IsNullOrEmpty(pair.Value))
            {
                UnEquip(pair.Key); 
            }
            else
            {
                Equip(pair.Value);
            }
        }
    }

	/// <summary>
	/// With enableEffect true, each listed part's counter goes up and its effect is applied. With
	/// false, the counter goes down and the effect is removed only once the counter reaches zero or
	/// below. Keys 0 to 12 drive mask components or hair and beard visibility, and keys 13 to 20
	/// hide whole items through ManageItemCulling.
	/// </summary>
	protected void SetCulling(List<BodyParts> parts, bool enableEffect)
    {
        var eqRef = StaticTagFinder.EquipmentReferences;

        foreach(var part in parts)
        {
            switch(part)
            {
                case BodyParts.Foots:
                    // Example: boots and pants both cull Foots, so the count is 2 and x is 1.
                    // Removing the boots leaves 1 and x stays 1; removing the pants reaches 0 and
                    // clears x.
                    _cullingQueue[0] = enableEffect ? _cullingQueue[0] + 1 : _cullingQueue[0] - 1;
                    if (!enableEffect && _cullingQueue[0] <= 0)
                    {
                        _vertexMasks.First.x = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.First.x = 1f;
                    }
                    break;
                case BodyParts.Legs:
                    _cullingQueue[1] = enableEffect ? _cullingQueue[1] + 1 : _cullingQueue[1] - 1;
                    if (!enableEffect && _cullingQueue[1] <= 0)
                    {
                        _vertexMasks.First.y = 0;
                    }
                    else if (enableEffect)
                    {
                        _vertexMasks.First.y = 1f;
                    }
                    break;
                case BodyParts.UpLegs:
                    _cullingQueue[2] = enableEffect ? _cullingQueue[2] + 1 : _cullingQueue[2] - 1;
                    if(!enableEffect && _cullingQueue[2] <= 0)
                    {
                        _vertexMasks.First.z = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.First.z = 1f;
                    }
                    break;
                case BodyParts.UpAss:
                    _cullingQueue[3] = enableEffect ? _cullingQueue[3] + 1 : _cullingQueue[3] - 1;
                    if(!enableEffect && _cullingQueue[3] <= 0)
                    {
                        _vertexMasks.First.w = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.First.w = 1f;
                    }
                    break;
                case BodyParts.Torso:
                    _cullingQueue[4] = enableEffect ? _cullingQueue[4] + 1 : _cullingQueue[4] - 1;
                    if(!enableEffect && _cullingQueue[4] <= 0)
                    {
                        _vertexMasks.Second.x = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.Second.x = 1f;
                    }
                    break;
                case BodyParts.ArmsUp:
                    _cullingQueue[5] = enableEffect ? _cullingQueue[5] + 1 : _cullingQueue[5] - 1;
                    if(!enableEffect && _cullingQueue[5] <= 0)
                    {
                        _vertexMasks.Second.y = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.Second.y = 1f;
                    }
                    break;
                case BodyParts.Arms:
                    _cullingQueue[6] = enableEffect ? _cullingQueue[6] + 1 : _cullingQueue[6] - 1;
                    if(!enableEffect && _cullingQueue[6] <= 0)
                    {
                        _vertexMasks.Second.z = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.Second.z = 1f;
                    }
                    break;
                case BodyParts.Hands:
                    _cullingQueue[7] = enableEffect ? _cullingQueue[7] + 1 : _cullingQueue[7] - 1;
                    if(!enableEffect && _cullingQueue[7] <= 0)
                    {
                        _vertexMasks.Second.w = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.Second.w = 1f;
                    }
                    break;
                // The Third vector also goes to the head material, so the head, ears and breasts
                // flags reach both meshes.
                case BodyParts.Head:
                    _cullingQueue[8] = enableEffect ? _cullingQueue[8] + 1 : _cullingQueue[8] - 1;
                    if (!enableEffect && _cullingQueue[8] <= 0)
                    {
                        _vertexMasks.Third.x = 0;
                    }
                    else if (enableEffect)
                    {
                        _vertexMasks.Third.x = 1f;
                    }
                    break;
                case BodyParts.Ears:
                    _cullingQueue[9] = enableEffect ? _cullingQueue[9] + 1 : _cullingQueue[9] - 1;
                    if(!enableEffect && _cullingQueue[9] <= 0)
                    {
                        _vertexMasks.Third.y = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.Third.y = 1f;
                    }
                    break;    
                // Beard has no mask component; it toggles the item at index 10 and remembers the
                // choice for beards equipped later.
                case BodyParts.Beard:
                    _cullingQueue[10] = enableEffect ? _cullingQueue[10] + 1 : _cullingQueue[10] - 1;
                    if (!enableEffect &&  _cullingQueue[10] <= 0)
                    {
                        _beardEnabled = true;
                        if (EquippedObjects[10] != null)
                        {
                            EquippedObjects[10].gameObject.SetActive(true);
                        }
                    }
                    else if (enableEffect)
                    {
                        _beardEnabled = false;
                        if (EquippedObjects[10] != null)
                        {
                            EquippedObjects[10].gameObject.SetActive(false);
                        }
                    }
                    break;
                case BodyParts.Hairs:
                    // Hairs toggle the item at index 15 the same way, with _hairsEnabled as the
                    // remembered state.
                    _cullingQueue[11] = enableEffect ? _cullingQueue[11] + 1 : _cullingQueue[11] - 1;
                    if (!enableEffect && _cullingQueue[11] <= 0)
                    {
                        _hairsEnabled = true;
                        if (EquippedObjects[15] != null)
                        {
                            EquippedObjects[15].gameObject.SetActive(true);
                        }
                    }
                    else if (enableEffect)
                    {
                        _hairsEnabled = false;
                        if (EquippedObjects[15] != null)
                        {
                            EquippedObjects[15].gameObject.SetActive(false);
                        }
                    }
                    break;
                case BodyParts.Breasts:
                    _cullingQueue[12] = enableEffect ? _cullingQueue[12] + 1 : _cullingQueue[12] - 1;
                    if(!enableEffect && _cullingQueue[12] <= 0)
                    {
                        _vertexMasks.Third.z = 0;
                    }
                    else if(enableEffect)
                    {
                        _vertexMasks.Third.z = 1f;
                    }
                    break;    
                // Item cases hide the gear in the named slot; each key and slot pair here must
                // match ShouldBeEnabled.
                case BodyParts.Helmet:
                    ManageItemCulling(13, Slot.Helmet, enableEffect);
                    break;
                case BodyParts.Shoulders:
                    ManageItemCulling(14, Slot.Shoulders, enableEffect);
                    break;
                case BodyParts.Armor:
                    ManageItemCulling(15,Slot.Armor, enableEffect);
                    break;
                case BodyParts.Gloves:
                    ManageItemCulling(16, Slot.Gloves, enableEffect);
                    break;
                case BodyParts.Pants://Legs
                    ManageItemCulling(17, Slot.Legs, enableEffect);
                    break;
                case BodyParts.Boots:
                    ManageItemCulling(18, Slot.Boots, enableEffect);
                    break;
                case BodyParts.Belt:
                    ManageItemCulling(19, Slot.Belt, enableEffect);
                    break;
                case BodyParts.Cape:
                    ManageItemCulling(20, Slot.Cape, enableEffect);
                    break;
            }
        }

        // Lazily initializes with the female default, because the instantiated materials written
        // below exist only after Initialize.
        if(!Initialized)
        {
            Initialize(Gender.Female);
        }
        // All three vectors are pushed after every call, even one that only touched item parts, so
        // the materials always reflect the current counters.
        InstantiatedBodyMaterial.SetVector(eqRef.VertexMaskIDs.First, _vertexMasks.First);
        InstantiatedBodyMaterial.SetVector(eqRef.VertexMaskIDs.Second, _vertexMasks.Second);
        InstantiatedBodyMaterial.SetVector(eqRef.VertexMaskIDs.Third, _vertexMasks.Third);
        InstantiatedHeadMaterial.SetVector(eqRef.VertexMaskIDs.Third, _vertexMasks.Third);
    }
    
    /// <summary>
    /// Example: two worn items both hide the belt, so the count is 2 and the belt is hidden.
    /// Removing one leaves 1 and the belt stays hidden; removing the other reaches 0 and shows it.
    /// An empty slot only changes the count.
    /// </summary>
    private void ManageItemCulling(int bodyPartIndex, Slot slot, bool enableEfect)
    {
        var itemSlotIndex = (int)slot;

        _cullingQueue[bodyPartIndex] = enableEfect ? _cullingQueue[bodyPartIndex] + 1 : _cullingQueue[bodyPartIndex] - 1;

        if (!enableEfect && _cullingQueue[bodyPartIndex] <= 0)
        {
            if (EquippedObjects[itemSlotIndex] != null)
            {
                EquippedObjects[itemSlotIndex].gameObject.SetActive(true);
            }
        }
        else if(enableEfect && EquippedObjects[itemSlotIndex] != null)
        {
            EquippedObjects[itemSlotIndex].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lets an item equipped into an already culled slot start hidden; slots without a counter
    /// always report enabled here.
    /// </summary>
    private bool ShouldBeEnabled(Slot slot)
    {
        switch (slot)
        {
            case Slot.Helmet:
                return _cullingQueue[13] <= 0;
            case Slot.Shoulders:
                return _cullingQueue[14] <= 0;
            case Slot.Armor:
                return _cullingQueue[15] <= 0;
            case Slot.Gloves:
                return _cullingQueue[16] <= 0;
            case Slot.Legs:
                return _cullingQueue[17] <= 0;
            case Slot.Boots:
                return _cullingQueue[18] <= 0;
            case Slot.Belt:
                return _cullingQueue[19] <= 0;
            case Slot.Cape:
                return _cullingQueue[20] <= 0;
            default:
                return true;
        }
    }
    
    /// <summary>
    /// Destroy is used in play mode; outside play mode the object is removed at once with
    /// DestroyImmediate.
    /// </summary>
    protected void EquipmentDestroy(GameObject objectToDestroy)
    {
        if (Application.isPlaying)
        { 
            Destroy(objectToDestroy);
        }
        else
        {
            DestroyImmediate(objectToDestroy);
        }
    }
    
    /// <summary>
    /// Maps state entries to gear visibility: bow animation phases, whether the weapon and shield
    /// are shown, and where the shield sits for the current weapon type.
    /// </summary>
    public void OnStateEnter(CharacterStateType stateType, IEquipmentUser controller)
    {
        switch (stateType)
        {
            case CharacterStateType.AttackAttempt:
                // BowPhase 1 draws; ReleasingProjectile sets 2 and hides the arrow until that
                // state exits.
                AnimateBow(true);
                break;
            case CharacterStateType.ReleasingProjectile:
                SetProjectileState(false);
                AnimateBow(false);
                break;
            case CharacterStateType.Disarming:
                break;
            case CharacterStateType.Idle:
                SetArmedState(false);
                break;
            case CharacterStateType.Disarmed:
                // Shows the weapon and shield first, then SetArmedState(false) hides only a
                // two-handed non-sword weapon, a bow with its extras, or a torch component.
                SetWeaponAndShieldState(true);
                SetArmedState(false);
                break;
            case CharacterStateType.Dead:
                SetWeaponAndShieldState(false);
                break;
            case CharacterStateType.Arming:
                SetWeaponAndShieldState(true);

				// Two-handed weapons and bows put the shield on the "Bone_004" bone with the fixed
				// pose from EquipmentReferences; otherwise EquipPrefab binds the shield to the rig
				// again.
				if (WeaponType == GV.EquipmentType.TwoHanded || WeaponSpecyficType == GV.EquipmentSpecyficType.Bow)
				{
					if (Shield != null)
					{
						Shield.transform.SetParent(RigBonesDictionary["Bone_004"]);
						Shield.transform.localEulerAngles = EquipmentReferences.ShieldRotation;
						Shield.transform.localPosition = EquipmentReferences.ShieldPosition;
					}
				}
				else
				{
					if (Shield != null) Shield.EquipPrefab(PlayerRigBones, MyTransform, Assets.Scripts.RaceEnum.Race.None);
				}

                break;
            case CharacterStateType.Armed:
                SetWeaponAndShieldState(true);

                // Same shield placement as Arming, after which the armed visibility is applied.
                if (WeaponType == GV.EquipmentType.TwoHanded || WeaponSpecyficType == GV.EquipmentSpecyficType.Bow)
				{
					if (Shield != null)
					{
						Shield.transform.SetParent(RigBonesDictionary["Bone_004"]);
						Shield.transform.localEulerAngles = EquipmentReferences.ShieldRotation;
						Shield.transform.localPosition = EquipmentReferences.ShieldPosition;
					}
				}
				else
				{
					if (Shield != null) Shield.EquipPrefab(PlayerRigBones, MyTransform, Assets.Scripts.RaceEnum.Race.None);
				}

                SetArmedState(true);
                break;
            case CharacterStateType.Interruptable:
                //do not handle it manually, hide equipment before play that animations - unity is buggy
                if (controller.MyType == CharacterInterruptableActivityType.Sitting ||
                    controller.MyType == CharacterInterruptableActivityType.Kneeling ||
				    controller.MyType == CharacterInterruptableActivityType.DefaultInteraction)
                {
                    SetWeaponAndShieldState(false);
                }
                else
                {
                    SetWeaponAndShieldState(true);
                }
				
                if (controller.MyType == CharacterInterruptableActivityType.Gathering)
                {
                    // Only items with a light component, held while gathering, get this fixed
                    // rotation; OnStateExit resets it to zero.
                    if(Weapon != null && _old != null && _old.CurrentEquippedItem != null && _old.CurrentEquippedItem.HasComponent(ItemComponentType.Light))
                    {
                        Weapon.transform.localEulerAngles = new Vector3(20f, 237f, 180f);
                    }
				}
				
                if(controller.MyType == CharacterInterruptableActivityType.AfkShoveling)
                {
                    if(Shield != null)
                    {
                        // Only the shield is hidden; the weapon keeps the visibility chosen above.
                        Shield.gameObject.SetActive(false);
                    }
                }

                if (controller.MyType == CharacterInterruptableActivityType.LieDown)
                {
                    // Overrides the show chosen above, since LieDown is not in the hide list.
                    SetWeaponAndShieldState(false);
                }
                break;
            case CharacterStateType.MovementEmotion:
                SetWeaponAndShieldState(false);
                break;
            case CharacterStateType.Emotion:
                
                // Emotions ordered at or after Taunt1, plus the listed work emotions, keep the
                // gear visible; every earlier emotion hides it.
                if (controller.ReceivedEmotion >= CharacterEmotionActivityType.Taunt1 ||
                    controller.ReceivedEmotion == CharacterEmotionActivityType.Treecutting ||
                    controller.ReceivedEmotion == CharacterEmotionActivityType.Pickaxe ||
                    controller.ReceivedEmotion == CharacterEmotionActivityType.CuttingGrass)
                {
                    SetWeaponAndShieldState(true);
                }
                else if(controller.ReceivedEmotion < CharacterEmotionActivityType.Taunt1)
                {
                    SetWeaponAndShieldState(false);
                }

                break;
        }
    }
	
	/// <summary>
	/// Applies the disarmed visibility once after each equip, so gear equipped while already
	/// disarmed matches the state.
	/// </summary>
	public void OnStateUpdate(CharacterStateType stateType, IEquipmentUser controller)
    {
        switch (stateType)
        {
            case CharacterStateType.Disarmed:
            {
                if (_reequiped)
                {
                    SetArmedState(false);
                    _reequiped = false;
                }
            }
                break;
        }
    }

    /// <summary>
    /// Undoes changes made on entry: the arrow is shown again after a release, the gear returns
    /// after a movement emotion, and the gathering rotation resets.
    /// </summary>
    public void OnStateExit(CharacterStateType stateType, IEquipmentUser controller)
    {
        switch (stateType)
        {
            case CharacterStateType.ReleasingProjectile:
                SetProjectileState(true);
                break;
            case CharacterStateType.MovementEmotion:
                SetWeaponAndShieldState(true);
                break;
            case CharacterStateType.Interruptable:
                if (controller.MyType == CharacterInterruptableActivityType.Gathering)
                {
                    if (Weapon != null && _old != null && _old.CurrentEquippedItem != null && _old.CurrentEquippedItem.HasComponent(ItemComponentType.Light))
                    { 
                        Weapon.transform.localEulerAngles = Vector3.zero;
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Slot.Weapon and Slot.Shield are the same indices (9 and 8) as the Weapon and Shield
    /// properties above.
    /// </summary>
    private void SetWeaponAndShieldState(bool state)
    {
        var weapon = EquippedObjects[(int)Slot.Weapon];
        var shield = EquippedObjects[(int)Slot.Shield];

        if (weapon != null)
        {
           weapon.gameObject.SetActive(state);
        }

        if (shield != null)
        {
           shield.gameObject.SetActive(state);
        }

        // The quiver and arrow are toggled only when both exist.
        if (WeaponSpecyficType == GV.EquipmentSpecyficType.Bow)
        {
            if (_arrowInstance != null && _quiverInstance != null)
            {
                _arrowInstance.gameObject.SetActive(state);
                _quiverInstance.gameObject.SetActive(state);
            }
        }
    }

    /// <summary>
    /// WeaponType and WeaponSpecyficType read None for an empty weapon slot, so each branch touches
    /// Weapon only when one is equipped. Two-handed swords and other weapons are left as they are.
    /// </summary>
    protected void SetArmedState(bool state)
    {
        if (WeaponType == GV.EquipmentType.TwoHanded && Weapon.EquipmentSpecyficType != GV.EquipmentSpecyficType.Sword)
		{
			Weapon.gameObject.SetActive(state);
        }

        if (WeaponSpecyficType == GV.EquipmentSpecyficType.Bow)
        {
            if (_arrowInstance != null && _quiverInstance != null)
            {
                Weapon.gameObject.SetActive(state);
                _arrowInstance.gameObject.SetActive(state);
                _quiverInstance.gameObject.SetActive(state);
            }
		}

        if (WeaponSpecyficType == GV.EquipmentSpecyficType.Torch)
        {
            if (Weapon.TorchReference != null && Weapon.TorchReference.TorchComponent != null)
            {
                Weapon.TorchReference.TorchComponent.SetActive(state);
            }
        }
    }
    
	/// <summary>
	/// Bow extras are created once, with a null _quiverInstance as the signal;
	/// UnequipSpecyficPrefab nulls both, so the next bow rebuilds them.
	/// </summary>
	protected void EquipSpecificPrefab(GV.EquipmentSpecyficType type)
    {
		if( type == GV.EquipmentSpecyficType.Bow)
		{
            if (_quiverInstance == null)
            {
                var bowEqRef = StaticTagFinder.EquipmentReferences;

                // Parented under the bones the prefabs name, then given fixed local poses from
                // EquipmentReferences.
                _quiverInstance = Instantiate(bowEqRef.QuiverPrefab.gameObject, RigBonesDictionary[bowEqRef.QuiverPrefab.SimpleMeshBoneName]);
                _quiverInstance.transform.localPosition = EquipmentReferences.QuiverPosition;
                _quiverInstance.transform.localScale = Vector3.one;
                _quiverInstance.transform.localEulerAngles = EquipmentReferences.QuiverRotation;

                _arrowInstance = Instantiate(bowEqRef.ProjectilePrefab.gameObject, RigBonesDictionary[bowEqRef.ProjectilePrefab.SimpleMeshBoneName]);
                _arrowInstance.transform.localPosition = EquipmentReferences.ProjectilePosition;
                _arrowInstance.transform.localScale = Vector3.one;
                _arrowInstance.transform.localEulerAngles = EquipmentReferences.ProjectileRotation;

                // Resets BowPhase to 0; AnimateBow later sets 1 to draw and 2 to release.
                Weapon.Animator.SetInteger("BowPhase", 0);
            }
		}
	}

    /// <summary>
    /// Requires an equipped bow, since _arrowInstance is null otherwise. Hides the arrow and
    /// returns its world position at that moment.
    /// </summary>
    public Vector3 ArrowReleased()
    {
        _arrowInstance.gameObject.SetActive(false);

        return _arrowInstance.transform.position;
    }

	/// <summary>
	/// Called by UnEquip before the item is destroyed. When a two-handed weapon or a bow is
	/// removed, any shield is parented to "Bone_004" with the fixed pose.
	/// </summary>
	protected void UnequipSpecyficPrefab(EquipmentPrefab itemToUnequip)
    {
		if(itemToUnequip.EquipmentSpecyficType == GV.EquipmentSpecyficType.Bow)
		{
            EquipmentDestroy(_quiverInstance);
            _quiverInstance = null;
            EquipmentDestroy(_arrowInstance);
            _arrowInstance = null;
        }

		 if(itemToUnequip.EquipmentType == GV.EquipmentType.TwoHanded || itemToUnequip.EquipmentSpecyficType == GV.EquipmentSpecyficType.Bow)//Bow is One handed, quiver on spine
		{
			if(Shield != null)
			{
				Shield.transform.SetParent(RigBonesDictionary["Bone_004"]);
			    Shield.transform.localEulerAngles = EquipmentReferences.ShieldRotation;
				Shield.transform.localPosition = EquipmentReferences.ShieldPosition;
			}
		}
    }

    /// <summary>
    /// Requires Initialize to have built the lookup and the rig to contain this bone name, or the
    /// indexer throws.
    /// </summary>
    public Transform ReturnHandRBone()
    {
        return RigBonesDictionary["bron_hand_R"];
    }
    #region Bow
    /// <summary>
    /// Has no effect unless the weapon is a bow.
    /// </summary>
    private void AnimateBow(bool draw)
    {
        if (WeaponSpecyficType == GV.EquipmentSpecyficType.Bow)
        {
            Weapon.Animator.SetInteger("BowPhase", draw ? 1 : 2);
        }
	}

	/// <summary>
	/// Only for bows, whose arrow EquipSpecificPrefab created when the bow was equipped.
	/// </summary>
	private void SetProjectileState(bool state)
	{
        if (WeaponSpecyficType == GV.EquipmentSpecyficType.Bow)
        {
            _arrowInstance.SetActive(state);
        }
	}
    #endregion
    /// <summary>
    /// The base version only logs an error and returns false.
    /// </summary>
    protected virtual bool CheckIfIsFemale()
    {
        Debug.LogError("Should be overrided");
        return false;
    }

    /// <summary>
    /// Shows another item in a slot while remembering the real one. The first override of a slot
    /// records the name that was there, and later overrides keep that first record. Example: the
    /// slot shows A; overriding to B records A; overriding to C keeps A; reverting equips A.
    /// Returns false when the slot already shows the requested item, or is already empty for an
    /// empty name.
    /// </summary>
    public bool OverrideCurrentEquipmentPartWithoutChangingInventory(string prefabName, Slot slot)
    {
        var eq = EquippedObjects[(int)slot];

        if ((eq != null && eq.name == prefabName) || (eq == null && string.IsNullOrEmpty(prefabName)))
            return false;

        if (_overridenVisibleParts == null) 
        {
            _overridenVisibleParts = new Dictionary<Slot, string>();
        }

        if (!_overridenVisibleParts.ContainsKey(slot))
        {
            _overridenVisibleParts.Add(slot, eq != null ? eq.name : string.Empty);
        }

        if (string.IsNullOrEmpty(prefabName))
        {
            UnEquip(slot, true);
        }
        else
        {
            // Passes true so Equip and its UnEquip keep the override record; equips here use
            // Race.Midland.
            Equip(prefabName, Assets.Scripts.RaceEnum.Race.Midland, true);
        }
        return true;
    }

    /// <summary>
    /// Removes the record before comparing, so a slot already showing the original returns false
    /// with the record gone. Otherwise the original is equipped, or the slot emptied, with the
    /// normal record clearing.
    /// </summary>
    public bool RevertToInventoryConsistantEquipmentPart(Slot slot)
    {
        string prefabName;

        if (_overridenVisibleParts != null && _overridenVisibleParts.TryGetValue(slot, out prefabName))
        {
            _overridenVisibleParts.Remove(slot);

            var eq = EquippedObjects[(int)slot];

            if((eq != null && eq.name == prefabName) || (eq == null && string.IsNullOrEmpty(prefabName)))
                return false;

            if(string.IsNullOrEmpty(prefabName))
            {
                UnEquip(slot);
            }
            else
            {
                Equip(prefabName, Assets.Scripts.RaceEnum.Race.Midland);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called by every normal equip and unequip, so a later revert cannot restore a name recorded
    /// before that change.
    /// </summary>
    private void RemoveInventoryConsistantEquipmentPart(Slot slot)
    {
        if (_overridenVisibleParts != null)
        {
            _overridenVisibleParts.Remove(slot);
        }
    }
}
