/*
 * Holds a copy of a subset of an EquipmentPrefab's settings in a separate component, filled by
 * SerializeDataFromEquipmentPrefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentDataHolderToImport : MonoBehaviour
{
   
    public List<SkinDataContainer> SkinDataContainers = new List<SkinDataContainer>();

    public bool IsSimpleMesh;
    public string SimpleMeshBoneName;
    public CustomPrefabSettings CachedTransformSettings;
    public float BladeLength;
    public GV.MaterialTypes MaterialType;
    public GV.EquipmentType EquipmentType;
    public GV.EquipmentSpecyficType EquipmentSpecyficType;
    public GV.ItemSize Size;
    public Slot ItemSlot;
    public FemaleRigUpdater RigUpdater;
    public List<BodyParts> CulledBodyParts = new List<BodyParts>();
    public List<GV.EquipmentParts> CulledEquipmentParts = new List<GV.EquipmentParts>();
    
    /// <summary>
    /// The lists and CachedTransformSettings are reference types, so they are shared with the
    /// source prefab, not duplicated. Later edits to those lists or settings on either object show
    /// up on both.
    /// </summary>
    public void SerializeDataFromEquipmentPrefab(EquipmentPrefab eqPrefab)
    {
        CulledBodyParts = eqPrefab.CulledBodyParts;
        CulledEquipmentParts = eqPrefab.CulledEquipmentParts;
        IsSimpleMesh = eqPrefab.IsSimpleMesh;
        SimpleMeshBoneName = eqPrefab.SimpleMeshBoneName;
        CachedTransformSettings = eqPrefab.CachedTransformSettings;
        BladeLength = eqPrefab.BladeLength;
        MaterialType = eqPrefab.MaterialType;
        EquipmentType = eqPrefab.EquipmentType;
        EquipmentSpecyficType = eqPrefab.EquipmentSpecyficType;
        Size = eqPrefab.Size;
        ItemSlot = eqPrefab.ItemSlot;
        SkinDataContainers = eqPrefab.SkinDataContainers;
    }
}
