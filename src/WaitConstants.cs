/*
 * Supplies shared wait durations for coroutines. The WaitForSecondsRealtime properties create a
 * new instance on every access and count unscaled time, so they keep running when Time.timeScale
 * changes. The WaitForSeconds fields are built once when the class is first used, shared by every
 * caller and count scaled time. The float constants are used to build some of these waits and can
 * also be read directly.
 */
using UnityEngine;

internal class WaitConstants
{
    public static WaitForSecondsRealtime WaitAfterSaveBlink { get { return new WaitForSecondsRealtime(2F); } }
    public static WaitForSecondsRealtime EnlargeAmmountTime { get { return new WaitForSecondsRealtime(0.3F); } }
    public static WaitForSecondsRealtime UnpauseGameTime { get { return new WaitForSecondsRealtime(1F); } }
    public static WaitForSecondsRealtime EndAnimationTime { get { return new WaitForSecondsRealtime(5.1F); } }

    
    public static WaitForSecondsRealtime NightFadeOut { get { return new WaitForSecondsRealtime(3.41F); } }
    public static WaitForSecondsRealtime NightFadeOutFade { get { return new WaitForSecondsRealtime(1.59f); } }
    /// <summary>
    /// Waits TimeSkipFadeInTick, which is 0.01 seconds of real time.
    /// </summary>
    public static WaitForSecondsRealtime TimeSkipFadeIn => new WaitForSecondsRealtime(TimeSkipFadeInTick);

    /// <summary>
    /// These are public static fields rather than readonly, so assigning one changes the wait for
    /// every coroutine that reads it afterwards.
    /// </summary>
    public static WaitForSeconds MinuteSubstraction = new WaitForSeconds(0.00001F);
    public static WaitForSeconds GateDelay = new WaitForSeconds(0.25F);
    public static WaitForSeconds GateObstacleDelay = new WaitForSeconds(1.4F);
    public static WaitForSeconds RatActionDelay = new WaitForSeconds(0.2F);
    public static WaitForSeconds StunWait = new WaitForSeconds(5F);
    public static WaitForSeconds NightAttackEndWait = new WaitForSeconds(3F);
    public static WaitForSeconds ThunderLightChange = new WaitForSeconds(0.0001F);
    public static WaitForSeconds LadderTickTime = new WaitForSeconds(0.2f);
    public static WaitForSeconds DropLadderTickTime = new WaitForSeconds(0.1f);
    public static WaitForSeconds CharacterDieAnimationDelay = new WaitForSeconds(3f);
    public static WaitForSeconds CharacterDieGreyOutAvatar = new WaitForSeconds(0.5f);

    public const float DefaultAnimatorRestartTime = 0.2f;

    public static WaitForSeconds AttackInfoShowTime = new WaitForSeconds(1.8f);
    /// <summary>
    /// A factory rather than a shared instance, so each call draws a new random wait between 0.8
    /// and 4.5 seconds.
    /// </summary>
    public static System.Func<WaitForSeconds> ScavengeRatWaypointWaitTime = () => new WaitForSeconds(Random.Range(0.8f, 4.5f));
    private const float _timeIntervalToCheckIfAnimalNearFood = 0.1f;
    /// <summary>
    /// Built from the private constant above, 0.1 seconds; AnimatorRestart below likewise uses
    /// DefaultAnimatorRestartTime, 0.2 seconds.
    /// </summary>
    public static WaitForSeconds NearFoodCheckDelay = new WaitForSeconds(_timeIntervalToCheckIfAnimalNearFood);

    public static WaitForSeconds AnimatorRestart = new WaitForSeconds(DefaultAnimatorRestartTime);
    public const float SpeechInterval = 30F;


    public const float TimeSkipFadeInTick = 0.01f;


    public static WaitForSeconds FollowDelay = new WaitForSeconds(0.05f);
    public static WaitForSeconds InteractiveObjectScanTime = new WaitForSeconds(0.1f);
    public static WaitForSeconds InteractionDelayTime = new WaitForSeconds(0.2f);
    public static WaitForSeconds FriendCallBlockadeTime = new WaitForSeconds(3f);
    public static WaitForSeconds PutNewTorchTime = new WaitForSeconds(5f);
    /// <summary>
    /// Reads the CharacterConstants value once, when this class is initialized; later changes to
    /// that value do not affect this wait.
    /// </summary>
    public static WaitForSeconds FigtingSkillStartBlinkingWaitTime = new WaitForSeconds(CharacterConstants.TimeNeedToWaitToStartBlinkFightingSkill);
    public static WaitForSeconds FigtingSkillOneBlinkTickTime = new WaitForSeconds(0.1f);
    public static WaitForSeconds SecondClickDelay = new WaitForSeconds(0.5f);
    public static WaitForSeconds FindObjectDelay = new WaitForSeconds(0.2f);
    public static WaitForSeconds InterruptionTime = new WaitForSeconds(3f);
    public static WaitForSeconds MakeDotsDelay = new WaitForSeconds(0.4f);

    public static WaitForSeconds DialogueSpeechInterval = new WaitForSeconds(20f);
    public static WaitForSeconds SpeechDuration = new WaitForSeconds(10f);
}
