/*
 * Overhead widget for one enemy, with alert, aggro and stun icons, an alert fill, a health bar and
 * a brief attack marker. Initialize binds it once to an AiDie and, for an EnemyDie, pins it to a
 * rig bone. The caller drives the other methods to update what is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UiEnemy : MonoBehaviour
{
  public UiStickToObject UiStickToObject;

  public GameObject Aggro;
  public GameObject Alert;
  public GameObject Stun;
  public GameObject anytime;
  public Image AlertLevel;
  public Image HealthBackground;
  public Image HealthBar;
  public Image AttackImage;

  public Sprite BigHealthBackground;
  public Sprite LittleHealthBackground;

  private AiDie _ai;
  /// <summary>
  /// Index into PlayerRigBones used as the anchor bone, next to the vertical offset passed to
  /// InitPositions.
  /// </summary>
  private const int helmetTransformRigBone = 30;
  private const int yOffsetOfHpBar = -15;
  private bool _isInitialized;

  private bool _isEnemyPartolFight;

  public bool IsAlertTagShowed => Alert.activeSelf;
  
  /// <summary>
  /// Later calls are ignored, so a widget stays bound to its first AiDie.
  /// </summary>
  public void Initialize(AiDie aiDie)
  {
    if (!_isInitialized)
    {
      _ai = aiDie;
      
      EnemyDie ed = _ai as EnemyDie;
      if (ed != null)
      {
	      UiStickToObject.InitPositions(0, yOffsetOfHpBar,
              ed.Enemy.MecanimController.MobFxManager._equipment.PlayerRigBones[helmetTransformRigBone]);
      }
      
      name = string.Format("Enemy UI: {0}", aiDie.GetInstanceID());
      _isInitialized = true;

      EnemyDie enemyAsDie = _ai as EnemyDie;
      if (enemyAsDie != null)
      {
	      _isEnemyPartolFight = enemyAsDie.Enemy != null;
      }
      else
      {
	      _isEnemyPartolFight = false;
      }
    }
  }

  public void UpdateAlertFillAmmount(float percent, bool showAggro, bool showQuestionmark, bool showStun)
  {
    // While the health bar is visible, all three icons are hidden regardless of the flags; the
    // fill level is updated either way.
    Alert.SetActive(HealthBar.gameObject.activeSelf ? false : showQuestionmark);
    Aggro.SetActive(HealthBar.gameObject.activeSelf ? false : showAggro);
    Stun.SetActive(HealthBar.gameObject.activeSelf ? false : showStun);
    
    AlertLevel.fillAmount = percent;
  }

  public void RefreshHitPointsAmmount() 
  {
    HealthBar.fillAmount = _ai.HitPoints / _ai.MaxHitPoints;
  }

  public void SetVisibility(bool state)
  {
    gameObject.SetActive(state);
  }

  /// <summary>
  /// Shows the big background while the health bar is on and the little one while it is off;
  /// ChangeHealthSprite does the same.
  /// </summary>
  public void SetHealthBarActive(bool value)
  {
    HealthBar.gameObject.SetActive(value);
    if (value)
    {
      HealthBackground.sprite = BigHealthBackground;
    }
    else
    {
      HealthBackground.sprite = LittleHealthBackground;
    }
  }

  /// <summary>
  /// Unity cannot start a coroutine on an inactive object, so the marker is skipped while the
  /// widget is hidden.
  /// </summary>
  public void ShowAttackInfo()
  {
    if(gameObject.activeSelf) StartCoroutine(ShowingInfo());
  }

  private IEnumerator ShowingInfo()
  {
    AttackImage.gameObject.SetActive(true);
    // Waits for the shared delay, then hides the marker.
    yield return WaitConstants.AttackInfoShowTime;
    AttackImage.gameObject.SetActive(false);
  }


  public void ChangeHealthSprite(bool showBigOne)
  {
    HealthBar.gameObject.SetActive(showBigOne);

    if (showBigOne)
    {
      HealthBackground.sprite = BigHealthBackground;
    }
    else
    {
      HealthBackground.sprite = LittleHealthBackground;
    }
  }
}
