// Prefabs of the bastion's battles: the castle hideouts (InteractiveObjectsDB.json names them) where characters kneel
// under bombardment, the player's trebuchet model, and the enemy trebuchet's projectiles (stones, corpses, arrows) that
// TrebuchetAttack throws.
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        static void RegisterBastion()
        {
            Register("Gameplay/Interactives/CastleHide", () => MainScene.Prefab("CastleHide", go =>
            {
                CastleHideObject hide = SmallInteractive<CastleHideObject>(go);
                hide.SceneModel = Make.Child(go.transform, "SceneModel", typeof(MeshRenderer));
            }));
        }

        /// <summary>A building's shell as the enemy's arrows meet it (tagged Building, on the layer of the buildings they may set on fire).</summary>
        static void ArrowTarget(GameObject model)
        {
            BoxCollider shell = Make.Child(model.transform, "Shell", typeof(BoxCollider)).GetComponent<BoxCollider>();
            shell.gameObject.tag = TagNames.Building;
            shell.gameObject.layer = 22;
            shell.center = new Vector3(0f, BuildingSize.y / 2f, 0f);
            shell.size = BuildingSize;
        }

        /// <summary>
        /// The player's trebuchet: its animator (loading and the three throws), the stone it holds once loaded and the points
        /// that aim a throw.
        /// </summary>
        static BuildingModel TrebuchetModel(GameObject go)
        {
            TrebuchetBuildingModel model = go.AddComponent<TrebuchetBuildingModel>();
            model.Animator = go.AddComponent<Animator>();
            model.ShootObject = Make.Child(go.transform, "ShootObject", typeof(MeshRenderer));
            model.ProjectileSpawn = Make.Child(go.transform, "ProjectileSpawn").transform;
            model.ProjectileSpawn.localPosition = new Vector3(0f, 8f, 0f);
            model.ProjectileDirection = Make.Child(go.transform, "ProjectileDirection").transform;
            model.ProjectileDirection.localPosition = new Vector3(0f, 20f, 30f);
            return model;
        }

        /// <summary>
        /// A thrown stone or body: it flies under its own movement, holds the fragments, dust and sound that its hit
        /// leaves behind, and a collider and body so that it meets what it falls on.
        /// </summary>
        public static TrebuchetProjectile TrebuchetProjectile(string name, ProjectileType type)
        {
            return MainScene.Prefab(name, go =>
            {
                TrebuchetProjectile projectile = go.AddComponent<TrebuchetProjectile>();
                projectile.ProjectileType = type;
                projectile.ProjectileMovement = go.AddComponent<ProjectileMovement>();
                projectile.Rigidbody = go.AddComponent<Rigidbody>();
                go.AddComponent<SphereCollider>().radius = 2f;
                projectile.FlyingSoundAudioSource = go.AddComponent<AudioSource>();
                projectile.RockFragmentsRendererEmiter = Make.Child(go.transform, "Model", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                projectile.RockFragmentsParent = Make.Child(go.transform, "RockFragments");
                projectile.RockFragmentsParticleSystem = Make.Child<ParticleSystem>(go.transform, "RockFragmentsParticles");
                projectile.DustCloudParticleSystem = Make.Child<ParticleSystem>(go.transform, "DustCloud");
                projectile.DustTrailParticleSystem = Make.Child<ParticleSystem>(go.transform, "DustTrail");
                projectile.SoundObject = MainScene.Prefab(name + "HitSound", s => s.AddComponent<AudioSource>()).GetComponent<AudioSource>();
            }).GetComponent<TrebuchetProjectile>();
        }

        /// <summary>An arrow of a volley: its body, the model it shows and its sound.</summary>
        public static BastionArrowProjectile ArrowProjectile()
        {
            return MainScene.Prefab("ArrowProjectile", go =>
            {
                BastionArrowProjectile arrow = go.AddComponent<BastionArrowProjectile>();
                arrow.Rigidbody = go.AddComponent<Rigidbody>();
                arrow.AudioSource = go.AddComponent<AudioSource>();
                arrow.ObjectBody = Make.Child(go.transform, "Body", typeof(MeshRenderer));
            }).GetComponent<BastionArrowProjectile>();
        }
    }
}
