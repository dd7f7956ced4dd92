// Prefabs of the gameplay: the characters' visible equipment (heads, bodies, weapons and tools in hand, the quiver
// and arrow), found by name in the EquipmentCache (tag Cache) and, for heads and EquipmentReferences, by Resources path.
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        /// <summary>The bones of the character rig that equipment attaches to.</summary>
        static readonly string[] RigBones = { "Bone", "Bone_004", "bron_hand_R", "bron_hand_L", "Spine", "Head" };

        /// <summary>Every equipment piece: name, slot, weapon type and kind (items name theirs in ItemDatabase.xml, PrefabName).</summary>
        static readonly (string Name, Slot Slot, GV.EquipmentType Type, GV.EquipmentSpecyficType Kind, bool Simple)[] Pieces =
        {
            (EquipmentReferences.MaleDefaultHeadName, Slot.Null, GV.EquipmentType.Head, GV.EquipmentSpecyficType.None, false),
            (EquipmentReferences.FemaleDefaultHeadName, Slot.Null, GV.EquipmentType.Head, GV.EquipmentSpecyficType.None, false),
            ("prefab_shovel", Slot.Weapon, GV.EquipmentType.TwoHanded, GV.EquipmentSpecyficType.Bludgeon, true),
            ("prefab_WarriorsClub", Slot.Weapon, GV.EquipmentType.OneHanded, GV.EquipmentSpecyficType.Bludgeon, true),
            ("prefab_Bow", Slot.Weapon, GV.EquipmentType.Short, GV.EquipmentSpecyficType.Bow, true),
            ("prefab_Sword", Slot.Weapon, GV.EquipmentType.OneHanded, GV.EquipmentSpecyficType.Sword, true),
            ("prefab_Torch", Slot.Weapon, GV.EquipmentType.OneHanded, GV.EquipmentSpecyficType.Torch, true),
            ("prefab_kolczan_test", Slot.Ammo, GV.EquipmentType.None, GV.EquipmentSpecyficType.None, true),
            ("prefab_strzala_pocisk", Slot.Ammo, GV.EquipmentType.None, GV.EquipmentSpecyficType.None, true),
        };

        /// <summary>
        /// Each piece is registered under its own name, the same name that EquipmentCachePrefabs
        /// later loads by; the rig and EquipmentReferences are added after the pieces.
        /// </summary>
        static void RegisterEquipment()
        {
            foreach (var piece in Pieces)
            {
                // The copy gives each registered lambda its own piece, so each factory builds from
                // the values of its own entry when it is invoked.
                var p = piece;
                Register(p.Name, () => MainScene.Prefab(p.Name, go => EquipmentPiece(go, p.Slot, p.Type, p.Kind, p.Simple)));
            }
            Register(EquipmentReferences.RigName, () => MainScene.Prefab(EquipmentReferences.RigName, go => Rig(go.transform)));
            Register("EquipmentReferences", () => MainScene.Prefab("EquipmentReferences", go => go.AddComponent<EquipmentReferences>()));
        }

        /// <summary>What the cache (EquipmentCache.Prefabs) holds: every equipment piece.</summary>
        public static List<GameObject> EquipmentCachePrefabs()
        {
            var list = new List<GameObject>();
            // The list follows the order of Pieces, one entry per piece (nine), each loaded by the
            // name it was registered under.
            foreach (var piece in Pieces) list.Add(Resources.Load<GameObject>(piece.Name));
            return list;
        }

        static Transform[] Rig(Transform parent)
        {
            // Every bone is made a direct child of parent rather than of the previous bone, so
            // bones[0].parent is parent itself; Guard relies on this when it pads the rig's bones
            // up to 32 under that same parent.
            var bones = new Transform[RigBones.Length];
            for (int i = 0; i < RigBones.Length; i++) bones[i] = Make.Child(parent, RigBones[i]).transform;
            return bones;
        }

        /// <summary>A piece of equipment: its mesh bound to the rig (or, for a simple mesh, held by one bone).</summary>
        static EquipmentPrefab EquipmentPiece(GameObject go, Slot slot, GV.EquipmentType type, GV.EquipmentSpecyficType kind, bool simple)
        {
            EquipmentPrefab piece = go.AddComponent<EquipmentPrefab>();
            piece.ItemSlot = slot;
            piece.EquipmentType = type;
            piece.EquipmentSpecyficType = kind;
            piece.IsSimpleMesh = simple;
            // The holding bone is the right hand for every piece, whether or not it is a simple
            // mesh.
            piece.SimpleMeshBoneName = EquipmentReferences.BronHandR;
            piece.CachedTransformSettings = new CustomPrefabSettings { Scale = Vector3.one };
            GameObject mesh = Make.Child(go.transform, "Mesh");
            RigReferences rig = mesh.AddComponent<RigReferences>();
            // A simple piece gets a plain MeshRenderer held by one bone, any other a
            // SkinnedMeshRenderer; for example prefab_Sword (simple) gets a MeshRenderer, and each
            // default head (not simple) a skinned one.
            Renderer renderer = simple ? mesh.AddComponent<MeshRenderer>() : mesh.AddComponent<SkinnedMeshRenderer>();
            // The material is found by the object's name plus "_material", so prefab_Sword looks
            // up prefab_Sword_material; the bodies in CharacterLook use the name of their child
            // object.
            renderer.sharedMaterial = Resources.Load<Material>(go.name + "_material");
            // The rig references are written into their fields by name: an empty bone list and the
            // right hand as root bone.
            SetField(rig, "_bones", new string[0]);
            SetField(rig, "_rootBone", EquipmentReferences.BronHandR);
            // Only one renderer field is filled, chosen by the same simple flag that chose the
            // renderer type above.
            SetField(rig, simple ? "_renderer" : "_smr", renderer);
            piece.RigsReferences = new[] { rig };
            return piece;
        }

        /// <summary>The body and head that a character wears under its equipment, and the rig bones.</summary>
        static void CharacterLook(CharacterEquipment look)
        {
            Transform root = look.transform;
            // The look's bones sit under a child named after the rig, and the look's transform is
            // the root for the rig and both bodies.
            look.PlayerRigBones = Rig(Make.Child(root, EquipmentReferences.RigName).transform);
            // The bodies are built here as children of the look, while the heads below are loaded
            // from Resources by the names that RegisterEquipment registered them under.
            look.MaleBody = EquipmentPiece(Make.Child(root, EquipmentReferences.MaleBodyName), Slot.Null, GV.EquipmentType.None, GV.EquipmentSpecyficType.None, false);
            look.FemaleBody = EquipmentPiece(Make.Child(root, EquipmentReferences.FemaleBodyName), Slot.Null, GV.EquipmentType.None, GV.EquipmentSpecyficType.None, false);
            look.MaleHead = Resources.Load<EquipmentPrefab>(EquipmentReferences.MaleDefaultHeadName);
            look.FemaleHead = Resources.Load<EquipmentPrefab>(EquipmentReferences.FemaleDefaultHeadName);
            // The original materials of bodies and heads are loaded by their own names, apart from
            // the ones EquipmentPiece set on the renderers.
            look.OryginalMaleBodyMaterial = Resources.Load<Material>(EquipmentReferences.MaleBodyMaterialName);
            look.OryginalFemaleBodyMaterial = Resources.Load<Material>(EquipmentReferences.FemaleBodyMaterialName);
            look.OryginalMaleHeadMaterial = Resources.Load<Material>(EquipmentReferences.MaleDefaultHeadMaterialName);
            look.OryginalFemaleHeadMaterial = Resources.Load<Material>(EquipmentReferences.FemaleDefaultHeadMaterialName);
        }
    }
}
