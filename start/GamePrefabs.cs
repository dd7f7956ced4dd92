// Prefabs loaded from Resources by path: the gameplay's prefabs (buildings, piles, characters, enemies, the terrain ...).
// The databases (src/Resources/InteractiveObjectsDB.json, EnemyDB.json) name them by these paths.
using System;
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        /// <summary>The building models named by BuildingsDatabase.xml (ModelPath).</summary>
        public static readonly string[] BuildingModels =
        {
            "BuildingFireplace", "BuildingWorkbench", "BuildingForge", "BuildingDryer", "BuildingRatTrap", "BuildingDormitory",
            "BuildingWell", "BuildingPantry", "BuildingPigsty", "BuildingShelter", "BuildingRubble", "BuildingRummage", "BuildingTrebuchet",
        };

        /// <summary>Pile models by ModelId (Piles.xml); the same model serves every id here.</summary>
        public const int PileModels = 16;

        /// <summary>
        /// Hands the path and its builder to EngineHost.RegisterPrefab; the delegate is passed on
        /// and not called here, so the loops below copy their loop values into locals that each
        /// lambda captures.
        /// </summary>
        static void Register(string path, Func<GameObject> build) { EngineHost.RegisterPrefab(path, build); }

        /// <summary>
        /// Registers the gameplay's prefab paths, each with the delegate that builds it; the
        /// partial files' Register methods add their own groups (enemies, speeches, night weapons,
        /// map layers) between the inline ones.
        /// </summary>
        public static void Register()
        {
            RegisterEquipment();
            RegisterAnimations();
            RegisterBuilding();
            Register("Terrain_Main", () => MainScene.Prefab("Terrain_Main", go =>
            {
                // One TerrainData of 4000 by 600 by 4000 units is shared by the Terrain and its
                // TerrainCollider, so what is drawn and what is collided with keep the same size.
                var data = new TerrainData { size = new Vector3(4000f, 600f, 4000f) };
                go.AddComponent<Terrain>().terrainData = data;
                go.AddComponent<TerrainCollider>().terrainData = data;
            }));
            RegisterEnemies();
            RegisterBastion();
            RegisterSpeeches();
            RegisterNight();
            RegisterLayers();
            // Layer0 is registered apart from layers 1 and 2 because only it also gets the town's
            // hiding spots.
            Register("Gameplay/Enviro/Layer0", () => MainScene.Prefab("Layer0", go =>
            {
                go.AddComponent<RenderMapTest>().MapNameToSave = "Layer0";
                HidingSpots(go);
            }));
            Register("Gameplay/Enviro/SleepPoints", () => MainScene.Prefab("SleepPoints", go =>
            {
                // Four sleep points in a row at z 30, spaced 4 apart along x: -30, -26, -22 and
                // -18.
                for (int i = 0; i < 4; i++)
                    Make.Child(go.transform, "SleepPoint" + i).transform.localPosition = new Vector3(-30f + 4f * i, MainScene.GroundHeight, 30f);
            }));
            // Pile ids run from 1 to PileModels inclusive, so 16 paths from Pile1 to Pile16; the
            // guard's death part loads Gameplay/Piles/Pile9 from this range.
            for (int id = 1; id <= PileModels; id++)
            {
                int modelId = id;
                Register("Gameplay/Piles/Pile" + modelId, () => MainScene.Prefab("Pile" + modelId, go => Pile(go, modelId)));
            }
            // The dead animals reuse pile model 9; their PrefabName still differs because Pile
            // takes it from the object's name.
            Register("Gameplay/Piles/DeadPig", () => MainScene.Prefab("DeadPig", go => Pile(go, 9)));
            Register("Gameplay/Piles/DeadChicken", () => MainScene.Prefab("DeadChicken", go => Pile(go, 9)));
            // Each animal's corpse path is one of the two registered just above; Animal loads it
            // from Resources when the animal's prefab is built.
            Register("Animals/Pig", () => MainScene.Prefab("Pig", go => Animal(go, "Gameplay/Piles/DeadPig")));
            Register("Animals/Chicken", () => MainScene.Prefab("Chicken", go => Animal(go, "Gameplay/Piles/DeadChicken")));
            // The two text-event prefabs differ only in the palette type set on their
            // ExpeditionTrigger.
            Register("Gameplay/TextEvents/TextEventTrigger", () => MainScene.Prefab("TextEventTrigger", go => TextEvent(go, SmallInteractivePaletteType.TextEventTriggers)));
            Register("Gameplay/TextEvents/TextEventButton", () => MainScene.Prefab("TextEventButton", go => TextEvent(go, SmallInteractivePaletteType.TextEvents)));
            Register("Gameplay/Interactives/ScavengeSpawner", () => MainScene.Prefab("ScavengeSpawner", go => SmallInteractive<ScavengeSpawner>(go)));
            Register("Gameplay/Interactives/BastionBox", () => MainScene.Prefab("BastionBox", go => SmallInteractive<BastionBox>(go)));
            Register("Gameplay/Interactives/Obstacle", () => MainScene.Prefab("Obstacle", go => SmallInteractive<DemolishObject>(go)));
            Register("Gameplay/Interactives/Vegetables", () => MainScene.Prefab("Vegetables", go => SmallInteractive<VegetableObject>(go)));
            Register("Gameplay/Interactives/TarKiln", () => MainScene.Prefab("TarKiln", go => SmallInteractive<ChangeItemObject>(go)));
            Register("Gameplay/Interactives/Destination", () => MainScene.Prefab("Destination", go => SmallInteractive<DestinationObject>(go)));
            // All four corpse prefabs share Corpse; only CorpseHangman behaves differently,
            // through the name check inside Corpse.
            Register("Gameplay/Interactives/CorpseSingle", () => MainScene.Prefab("CorpseSingle", go => Corpse(go)));
            Register("Gameplay/Interactives/CorpseMultiple", () => MainScene.Prefab("CorpseMultiple", go => Corpse(go)));
            Register("Gameplay/Interactives/CorpseHangman", () => MainScene.Prefab("CorpseHangman", go => Corpse(go)));
            Register("Gameplay/Interactives/CorpseAurochs", () => MainScene.Prefab("CorpseAurochs", go => Corpse(go)));
            Register("Gameplay/Interactives/CrowSpawner", () => MainScene.Prefab("CrowSpawner", go => SmallInteractive<CrowSpawner>(go)));
            foreach (string model in BuildingModels)
            {
                string name = model;
                Register("Buildings/" + name, () => MainScene.Prefab(name, go => BuildingModel(go, name)));
            }
        }

        /// <summary>
        /// Sets a field by name, walking from the runtime type up through its base types;
        /// DeclaredOnly looks at each level's own fields, which is how private fields declared on a
        /// base class are found. If no level has the field it throws MissingFieldException with the
        /// runtime type's name, so a renamed field fails while the prefab is built instead of
        /// leaving a null reference.
        /// </summary>
        static void SetField(object target, string name, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new System.MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>A loot pile: its model, the icon the scenario editor shows for it, the spot where a character searches it and its inventory.</summary>
        static void Pile(GameObject go, int modelId)
        {
            PileObject pile = go.AddComponent<PileObject>();
            pile.Data = go.AddComponent<PileDataContainer>();
            pile.Data.ModelId = modelId;
            // The name comes from the object, for example Pile9 or DeadPig, so prefabs that share
            // a model id keep different names.
            pile.Data.PrefabName = go.name;
            // Icon path built from the id, for example GUI_Icon_Pile9.
            pile.Data.EditorIcon = Resources.Load<Sprite>("GUI_Icon_Pile" + modelId);
            pile.Inventory = go.AddComponent<Inventory>();
            pile.Inventory.ItemPlace = ItemContainer.Pile;
            pile.Inventory.Slots = 12;
            pile.Model = Make.Child(go.transform, "Model", typeof(MeshRenderer));
            pile.WorkPoint = Make.Child(go.transform, "WorkPoint").transform;
            // Work spot 1.5 units behind the pile on local z and button anchor 2 units up, the
            // same offsets SmallInteractive uses.
            pile.WorkPoint.localPosition = new Vector3(0f, 0f, -1.5f);
            pile.ButtonPlace = Make.Child(go.transform, "ButtonPlace").transform;
            pile.ButtonPlace.localPosition = new Vector3(0f, 2f, 0f);
        }

        /// <summary>A text event spot: a trigger walked into, or a button clicked.</summary>
        static void TextEvent(GameObject go, SmallInteractivePaletteType type)
        {
            // Built on SmallInteractive, so the trigger gets its work point, button anchor and
            // wiring before its box collider is added.
            ExpeditionTrigger trigger = SmallInteractive<ExpeditionTrigger>(go);
            trigger.ObjectType = type;
            trigger.BoxCollider = go.AddComponent<BoxCollider>();
        }

        /// <summary>An object placed in the world that a character works at: the work spot, the button anchor and its model.</summary>
        static T SmallInteractive<T>(GameObject go) where T : InteractiveObjectBase
        {
            // Returns the added component so that callers can set their own fields on it after the
            // shared children exist.
            T interactive = go.AddComponent<T>();
            interactive.WorkPoint = Make.Child(go.transform, "WorkPoint").transform;
            interactive.WorkPoint.localPosition = new Vector3(0f, 0f, -1.5f);
            interactive.ButtonPlace = Make.Child(go.transform, "ButtonPlace").transform;
            interactive.ButtonPlace.localPosition = new Vector3(0f, 2f, 0f);
            MainScene.Wire(interactive, 2);
            return interactive;
        }

        /// <summary>Bodies to burn: the corpse that rots (and draws crows) and the spot to burn it from; its burn button shows
        /// from the start, but for the hanged man's, which the gallows' event shows.</summary>
        static void Corpse(GameObject go)
        {
            // CharacterBody reads this burn object's WorkPoint and ButtonPlace and the rotting
            // corpse's Model for the character's pile, so those must be set here.
            BurnCorpseObject burn = SmallInteractive<BurnCorpseObject>(go);
            burn.EditorClickCollider = Make.Child(go.transform, "EditorClickCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
            burn.RottingCorpse = go.AddComponent<RottingCorpse>();
            burn.RottingCorpse.BurnCorpseObject = burn;
            // Compares the object's name, so this relies on the hangman's prefab keeping the name
            // CorpseHangman; the character's body is named Body and starts with its button shown.
            burn.RottingCorpse.InitUiAtStart = go.name != "CorpseHangman";
            burn.RottingCorpse.Model = Make.Child(go.transform, "Model", typeof(MeshRenderer));
            // Loads the crow spawner by the path that Register gives it.
            burn.RottingCorpse.CrowSpawnerPrefab = Resources.Load<CrowSpawner>("Gameplay/Interactives/CrowSpawner");
            MainScene.Wire(burn.RottingCorpse, 2);
        }

        /// <summary>A pen animal: its agent, health, hunger, products and status, and the pile its body leaves.</summary>
        static void Animal(GameObject go, string corpsePath)
        {
            // The agent's links are private fields set through SetField; all components are added
            // before the loop below, which has to find the systems already on the object.
            AnimalAgentManager agent = go.AddComponent<AnimalAgentManager>();
            SetField(agent, "_navmeshAgent", go.AddComponent<UnityEngine.AI.NavMeshAgent>());
            SetField(agent, "_aiHealthSystem", go.AddComponent<AnimalHealthSystem>());
            SetField(agent, "_animalFoodSystem", go.AddComponent<AnimalFoodSystem>());
            SetField(agent, "_animalProductionSystem", go.AddComponent<AnimalProductionSystem>());
            SetField(agent, "_animalStatusSystem", go.AddComponent<AnimalStatusSystem>());
            SetField(agent, "_corpse", Resources.Load<PileObject>(corpsePath));
            // Every AiSystemBase component on the object gets the agent as its _manager; SetField
            // throws if one of them has no such field.
            foreach (AiSystemBase system in go.GetComponents<AiSystemBase>()) SetField(system, "_manager", agent);
            MainScene.Wire(agent, 2);
        }

        /// <summary>A building's model: its work point (where a character stands to work), the button anchor and the placing collider.</summary>
        static void BuildingModel(GameObject go, string name)
        {
            // The dormitory gets its own model type and the trebuchet's model comes from
            // TrebuchetModel; every other name gets a plain BuildingModel.
            BuildingModel model = name == "BuildingDormitory" ? go.AddComponent<DormitoryBuildingModel>() : name == "BuildingTrebuchet" ? TrebuchetModel(go) : go.AddComponent<BuildingModel>();
            model.Path = "Buildings/" + name;
            // Drops the Building prefix: BuildingWell gives GUI_Icon_Well.
            model.IconPath = "GUI_Icon_" + name.Substring("Building".Length);
            Transform workPoint = Make.Child(go.transform, "WorkPoint").transform;
            workPoint.localPosition = new Vector3(0f, 0f, -3f);
            // The non-public WorkPoint field is looked up on BuildingModel itself rather than on
            // the runtime type, so the same lookup serves the dormitory and trebuchet subclasses;
            // the same transform, 3 units behind, also goes into WorkPoints.
            typeof(BuildingModel).GetField("WorkPoint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(model, workPoint);
            model.WorkPoints.Add(workPoint);
            model.SpawnPoint = Make.Child(go.transform, "SpawnPoint").transform;
            model.ButtonPlace = Make.Child(go.transform, "ButtonPlace").transform;
            model.ButtonPlace.localPosition = new Vector3(0f, 4f, 0f);
            // Only the shelter gets a roof, which the rain check finds.
            if (name == "BuildingShelter") ShelterRoof(go);
            GameObject collider = Make.Child(go.transform, "BuildingCollider", typeof(BoxCollider));
            model.BuildingCollider = collider.AddComponent<BuildingCollider>();
            model.BuildingCollider.BoxCollider = collider.GetComponent<BoxCollider>();
            // The placing collider's object is left inactive, but its BoxCollider is still passed
            // on to BuildingBody.
            collider.SetActive(false);
            BuildingBody(go, model.BuildingCollider.BoxCollider);
            ArrowTarget(go);
            var dormitory = model as DormitoryBuildingModel;
            // A dormitory also gets ground and bed sleeping managers, two bed slots named Bed0 and
            // Bed1, and a BoxCollider on its root as its hit collider.
            if (dormitory != null)
            {
                dormitory.GroundManager = Make.Child<SleepingManager>(go.transform, "GroundSleeping");
                dormitory.BedManager = Make.Child<SleepingManager>(go.transform, "BedSleeping");
                for (int i = 0; i < 2; i++)
                    dormitory.BedSlots.Add(Make.Child(go.transform, "Bed" + i).transform);
                dormitory.HitCollider = go.AddComponent<BoxCollider>();
            }
        }
    }
}
