/*
 * Holds shared equipment assets and fixed placement values. At run time, Setup finds the
 * low-settings body shader by name, caches the property ids of the vertex mask sets, and loads the
 * rig, quiver and projectile prefabs and the loading material from Resources by the names declared
 * here. Other equipment code reads the static vectors and name constants; for example,
 * EquipmentPrefab uses RigName to find rig objects and RigDefaultRotation in BringBackRig.
 */
using UnityEngine;

public class EquipmentReferences : MonoBehaviour
{
    public GameObject RigPrefab;
    public EquipmentPrefab QuiverPrefab;
    public EquipmentPrefab ProjectilePrefab;
    public Shader LowSettingsBodyShader;
    public Material LoadingMaterial;
    /// <summary>
    /// Holds the property ids of the three vertex mask properties, which Setup fills.
    /// </summary>
    public Troika<int, int, int> VertexMaskIDs;

    public static Vector3 QuiverPosition = new Vector3(0.00212f, 0.00717f, -0.00333f);
    public static Vector3 QuiverRotation = new Vector3(348.9727f, 1.631677f, 96.92543f);
    public static Vector3 ProjectileRotation = new Vector3(0, 270, 0);
    public static Vector3 ProjectilePosition = Vector3.zero;
    public static Vector3 ShieldPosition = new Vector3(0.001f, 0.001f, -0.006f);
    public static Vector3 ShieldRotation = new Vector3(353f, 170f, 265f);
    /// <summary>
    /// Applied as world Euler angles when a rig is re-created.
    /// </summary>
    public static Vector3 RigDefaultRotation = new Vector3(270, 0, 0);
    
    private const string QuiverPrefabName = "prefab_kolczan_test";
    private const string ProjectilePrefabName = "prefab_strzala_pocisk";
    /// <summary>
    /// Also serves as the Resources path of the rig prefab and as the name EquipmentPrefab searches
    /// for.
    /// </summary>
    public const string RigName = "rig_01";
    public const string MaleBodyName = "prefab_gv_male_body";
    public const string FemaleBodyName = "prefab_gv_female_body";
    public const string MaleBodyMaterialName = "gv_male_01";
    public const string MaleDefaultHeadName = "prefab_gv_male_head_01";
    public const string FemaleBodyMaterialName = "gv_female_01";
    public const string FemaleDefaultHeadName = "prefab_gv_female_head_01";
    public const string MaleDefaultHeadMaterialName = "gv_male_head_01";
    public const string FemaleDefaultHeadMaterialName = "gv_female_head_01";
    public const string CharacterLoadingMaterial = "gv_character_loading";
    public const string ShieldBone = "Bone_004";
    public const string ProjectileBone = "Bone";
    public const string BronHandR = "bron_hand_R";

    public void Setup()
    {
        LowSettingsBodyShader = Shader.Find("Amplify Texture/Standard (Specular setup) Decal Masked (Player)");
        VertexMaskIDs = new Troika<int, int, int>(
            Shader.PropertyToID("_VertexMaskSet1"), 
            Shader.PropertyToID("_VertexMaskSet2"), 
            Shader.PropertyToID("_VertexMaskSet3"));
        RigPrefab = Resources.Load<GameObject>(RigName);
        // GetComponent is called directly on the loaded object, so a missing resource throws
        // instead of leaving the field null.
        QuiverPrefab = Resources.Load<GameObject>(QuiverPrefabName).GetComponent<EquipmentPrefab>();
        ProjectilePrefab = Resources.Load<GameObject>(ProjectilePrefabName).GetComponent<EquipmentPrefab>();
        LoadingMaterial = Resources.Load<Material>(CharacterLoadingMaterial);
    }
}
