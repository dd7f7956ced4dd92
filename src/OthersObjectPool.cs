/*
 * Holds inspector-assigned references to icon textures and prefabs, with no logic of its own.
 * Other code reads these fields directly. Several projectile prefabs come as pairs, one plain and
 * one with a server suffix.
 */
using UnityEngine;

public class OthersObjectPool : MonoBehaviour
{
  public Texture2D gv_craft_32;
  //craft
  public Texture2D gv_loot_32;
  //loot
  public Texture2D gv_hammer_32;
  //cobble
  public Texture2D gv_crowm_32;
  //destroy
  public Texture2D GV_arrow;
  public Texture2D rozmawiaj;
  //speak
  public Texture2D gv_flagtake_blocked_32;
  //cancel command
  public Texture2D gv_flagtake_32;
  //command

  public GameObject prefab_arrow;
  /// <summary>
  /// Server-suffixed prefab paired with the plain prefab above it.
  /// </summary>
  public GameObject prefab_arrow_server;

  public GameObject prefab_Ballista_bolt;
  public GameObject prefab_Ballista_bolt_server;

  public GameObject prefab_party;
  
//siegewar
  public GameObject spawnWorkshop_Ognisko;
  //siegewar

  public GameObject SourceSingleSpawner_Well;
  /// <summary>
  /// Prefabs for shield, minimap, character-controller and footstep effect objects follow.
  /// </summary>
  public GameObject Buffs_Ogniska;
  public GameObject Shield_Trigger_Object_Mobs;
  //Shield
  public GameObject MinimapObject;
  public GameObject CharControllerSimmulation;
  public GameObject FootstepImpactDust;
  public GameObject FootstepImpactGrass;
  public GameObject FootstepImpactMud;
  public GameObject FootStepDefault;
  public GameObject FootStepSnow;
  public GameObject FootStepSand;
  public GameObject FootStepMudWet;

  /// <summary>
  /// Projectile prefabs below follow the same plain/server pairing.
  /// </summary>
  public GameObject BloodStickerObject;
  public GameObject StoneProjectile;
  public GameObject StoneProjectileServer;

  public GameObject FlamingProjectile;
  public GameObject FlamingProjectileServer;

  public GameObject ShotgunProjectile;
  public GameObject ShotgunProjectileServer;

  /// <summary>
  /// Horse-related prefabs.
  /// </summary>
  public GameObject HorsePrefab;

  public GameObject HorseColliderForwarderCreator;
}
