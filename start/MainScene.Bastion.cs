// The scene SiegeMainScene: the bastion's HUD button, its supply window and its battle panel, laid out as the editor
// has them. The window and the battle panel show and hide inner holders (UiHolder, BannersHolder, BarAndPointsHolder,
// NotificationsHolder) rather than themselves, so their contents sit in those holders; the HUD button stays on the canvas.
// The bastion box's slots are named after their items. The enemy trebuchets' projectiles, the decoy stones' target and the
// HUD button that sends the characters to cover belong to TrebuchetAttack.
using System.Linq;
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        static void Bastion()
        {
            UiWindowBastion window = (UiWindowBastion)s_Placed[typeof(UiWindowBastion)];
            window.UiBastionButton.transform.SetParent(window.transform.parent, false);
            Gather(window.BannersHolder, window.LeftBannerImage, window.RightBannerImage);
            Transform[] keep = { window.UiHolder, window.BannersHolder, window.CloseButton.transform };
            Gather(window.UiHolder, window.transform.Cast<Transform>().Where(t => !keep.Contains(t)).ToArray());
            window.SendItemsButton.onClick.AddListener(window.SendToBastionClick);
            window.BattleHistoryButton.onClick.AddListener(window.ShowBattleHistoryClick);
            window.CloseButton.Button.onClick.AddListener(window.CloseWindowClick);
            window.BastionBoxSlotsHolder.gameObject.AddComponent<NamedAfterItem>();
            ShowsTab(window, window.HealthySoldiersImage, BastionDetailsTab.Defenders);
            ShowsTab(window, window.DefendersCountText, BastionDetailsTab.Defenders);
            ShowsTab(window, (Component)typeof(UiWindowBastion).GetField("_uiDefenseValueBar", Flags).GetValue(window), BastionDetailsTab.Fortifications);
            ShowsTab(window, (Component)typeof(UiWindowBastion).GetField("_uiArmamentValueBar", Flags).GetValue(window), BastionDetailsTab.Armament);
            ShowsTab(window, (Component)typeof(UiWindowBastion).GetField("_uiVictuallingValueBar", Flags).GetValue(window), BastionDetailsTab.Victualling);

            UiBastionBattle battle = (UiBastionBattle)s_Placed[typeof(UiBastionBattle)];
            Gather(battle.NotificationsHolder, battle.NotificationText, battle.NotificationImage, battle.NotificationBarImage, battle.NotificationsHolderImage);
            Gather(battle.BarAndPointsHolder, battle.OurPointsText, battle.EnemyPointsText, battle.AdditionalPointsText, battle.EnemyAdditionalPointsText,
                battle.OurPointsBarImage, battle.EnemyPointsBarImage, battle.OurPointsDarkenImage, battle.EnemyPointsDarkenImage, battle.LeftBarHighlight.transform,
                battle.RightBarHighlight.transform, battle.OurPointsGlowHolder, battle.EnemyPowerGlowHolder, battle.BarCutterHolderTransform, battle.BarFlashImage,
                battle.HiddenPowerImage, battle.NextBattleEnemyPowerTooltip);
            Gather(battle.BarCutterHolderTransform, battle.BarCutter.transform);
            Gather(battle.UiHolder.transform, battle.transform.Cast<Transform>().Where(t => t != battle.UiHolder.transform).ToArray());
            battle.UiHolder.SetActive(false);

            TrebuchetAttack trebuchets = (TrebuchetAttack)s_Placed[typeof(TrebuchetAttack)];
            trebuchets.StonePrefab = GamePrefabs.TrebuchetProjectile("StoneProjectile", ProjectileType.Stone);
            trebuchets.CorpsePrefab = GamePrefabs.TrebuchetProjectile("CorpseProjectile", ProjectileType.Corpse);
            trebuchets.ImportantCorpsePrefab = GamePrefabs.TrebuchetProjectile("ImportantCorpseProjectile", ProjectileType.ImportantCorpse);
            trebuchets.ArrowProjectilePrefab = GamePrefabs.ArrowProjectile();
            trebuchets.CorpseObjectPrefab = Resources.Load<RottingCorpse>("Gameplay/Interactives/CorpseAurochs");
            trebuchets.ImportantCorpseObjectPrefab = Resources.Load<RottingCorpse>("Gameplay/Interactives/CorpseSingle");
            // The decoy stones fall on the fields north of the walls.
            GameObject decoys = Make.Root("FakeTrebuchetTarget", typeof(MeshRenderer));
            decoys.transform.position = new Vector3(0f, GroundHeight, 100f);
            decoys.transform.localScale = new Vector3(80f, 1f, 30f);
            FakeTrebuchetTarget decoy = decoys.AddComponent<FakeTrebuchetTarget>();
            decoy.Mesh = decoys.GetComponent<MeshRenderer>();
            trebuchets.FakeTrebuchetTargets = new System.Collections.Generic.List<FakeTrebuchetTarget> { decoy };
            // The fields themselves: what the decoy stones' aim meets there, other than the ground.
            BoxCollider fields = Make.Root("Fields").AddComponent<BoxCollider>();
            fields.transform.position = decoys.transform.position;
            fields.size = new Vector3(80f, 2f, 30f);
            // The part of the castle the enemy's engines reach, where their stones and arrows seek buildings: east of the keep.
            Transform dangerZone = Object.FindObjectOfType<InteractiveObjectManager>().DangerZoneMesh.transform;
            dangerZone.position = new Vector3(CastleSize.x / 4f + 2.5f, GroundHeight, 0f);
            dangerZone.localScale = new Vector3(CastleSize.x / 2f - 5f, CastleSize.y, CastleSize.z);
            // The enemy's arrows fly 150 units a second; the castle's north wall (a model, layer 15) takes some of a volley.
            trebuchets.ArrowSpeedMultiplier = 150f;
            GameObject wall = Make.Root("NorthWall");
            wall.layer = 15;
            wall.transform.position = new Vector3(0f, GroundHeight + 5f, CastleSize.z / 2f);
            wall.AddComponent<BoxCollider>().size = new Vector3(CastleSize.x, 10f, 2f);
            // The call to take cover sits on the HUD; it shows while stones may fall.
            trebuchets.UiHideCharactersButton.transform.SetParent(window.transform.parent, false);
            trebuchets.UiHideCharactersButton.onClick.AddListener(trebuchets.OrderAllCharactersToHide);
            trebuchets.UiHideCharactersButton.gameObject.SetActive(false);
        }

        const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        /// <summary>Hovering <paramref name="part"/> shows the window's details tab <paramref name="tab"/>.</summary>
        static void ShowsTab(UiWindowBastion window, Component part, BastionDetailsTab tab)
        {
            UiBastionDetailsActivator activator = part.gameObject.AddComponent<UiBastionDetailsActivator>();
            activator.UiWindowBastion = window;
            activator.Tab = tab;
        }

        /// <summary>Puts the given objects under <paramref name="holder"/>.</summary>
        static void Gather(Transform holder, params Component[] parts)
        {
            foreach (Component part in parts) part.transform.SetParent(holder, false);
        }
    }
}
