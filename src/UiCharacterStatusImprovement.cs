/*
 * Shows a plus badge while a stat is recovering. SetStatusImprovement reads the stat's
 * RecoveringState and hides the badge for None. It colours the badge and sets its tooltip tag by
 * state and stat, then plays a short scale pulse when the state changes while the badge is
 * visible. The last state is stored on every call, so a repeated state does not replay the pulse.
 */
using System.Collections;using UnityEngine;using UnityEngine.UI;using I2.Loc;public class UiCharacterStatusImprovement:MonoBehaviour{
    public UiTextTooltip UiTooltip;public Image PlusImage;public Color RestingColor;public Color TookItemColor;public Color RecoveringColor;const float _minImageScale=1f;const float _maxImageScale=1.5f;
    IEnumerator _scaleAnimationCoroutine;RecoveringState _lastRestingState;RecoveringState _currentRestingState;
    public void SetStatusImprovement(CharacterStatistics stats,BaseStats statsType){
        SetRestingState(stats,statsType);gameObject.SetActive(_currentRestingState!=RecoveringState.None);PlusImage.color=GetColorForRestingState(_currentRestingState);
        UiTooltip.TooltipTranslationTag=GetTagForRestingState(_currentRestingState,statsType);
        if(gameObject.activeInHierarchy&&_lastRestingState!=_currentRestingState){StartScaleUpAnimation();}_lastRestingState=_currentRestingState;
    }public void SetRestingState(CharacterStatistics stats,BaseStats statsType){
        // Only Health, HitPoints, Fatigue, Hunger and Thirst have recovering states. Any other
        // stat, such as Morale, maps to None, which hides the badge.
        if(statsType==BaseStats.Health){_currentRestingState=stats.HealthRecoveringState;}else if(statsType==BaseStats.HitPoints){_currentRestingState=stats.HitPointsRecoveringState;}else if(statsType==BaseStats.Fatigue){_currentRestingState=stats.FatigueRecoveringState;}
        else if(statsType==BaseStats.Hunger){_currentRestingState=stats.HungerRecoveringState;}else if(statsType==BaseStats.Thirst){_currentRestingState=stats.ThirstRecoveringState;}else{_currentRestingState=RecoveringState.None;}
    }public string GetTagForRestingState(RecoveringState restingState,BaseStats statsType){
        // Regenerating gives the same tag for every stat. ItemApplied has tags only for Health and
        // HitPoints, and FullRecovering for the five recovering stats. Every other pair returns an
        // empty string.
        if(restingState==RecoveringState.Regenerating){return "WorkTypeSleeping";}else if(restingState==RecoveringState.ItemApplied){if(statsType==BaseStats.Health){return "GuiTookMedicine";}else if(statsType==BaseStats.HitPoints){return "GuiBandaged";}}
        else if(restingState==RecoveringState.FullRecovering){if(statsType==BaseStats.Health){return "GuiTookMedicineResting";}else if(statsType==BaseStats.Hunger){return "WorkTypeEating";}else if(statsType==BaseStats.Thirst){return "WorkTypeDrinking";}else if(statsType==BaseStats.Fatigue){return "WorkTypeSleeping";}else if(statsType==BaseStats.HitPoints){return "GuiBandagedResting";}}return string.Empty;
    }public Color GetColorForRestingState(RecoveringState restingState){
        if(restingState==RecoveringState.Regenerating){return RestingColor;}if(restingState==RecoveringState.ItemApplied){return TookItemColor;}if(restingState==RecoveringState.FullRecovering){return RecoveringColor;}
        // None and any unlisted state fall back to white.
        return Color.white;
    }public RecoveringState GetCurrentRestingState(){return _currentRestingState;}void StartScaleUpAnimation(){
        // A running pulse is stopped before a new one starts, so quick state changes restart the
        // animation instead of overlapping it.
        if(gameObject.activeSelf){Debug.Log("StartScaleUpAnimation");if(_scaleAnimationCoroutine!=null){StopCoroutine(_scaleAnimationCoroutine);}_scaleAnimationCoroutine=ScaleCoroutine();StartCoroutine(_scaleAnimationCoroutine);}
    }IEnumerator ScaleCoroutine(){
        float time=0.15f;float fromScale=_minImageScale;float toScale=_maxImageScale;
        // Each phase advances by unscaled delta time over about 0.15 s, first raising the scale
        // from 1 to 1.5 and then lowering it back. The loop ends before t reaches 1, so the final
        // UpdateScale sets exactly 1.
        for(float t=0f;t<1f;t+=Time.unscaledDeltaTime/time){UpdateScale(fromScale+(toScale-fromScale)*t);yield return WaitConstants.TimeSkipFadeIn;}fromScale=_maxImageScale;toScale=_minImageScale;
        for(float t=0f;t<1f;t+=Time.unscaledDeltaTime/time){UpdateScale(fromScale+(toScale-fromScale)*t);yield return WaitConstants.TimeSkipFadeIn;}UpdateScale(toScale);
    }void UpdateScale(float scale){transform.localScale=new Vector3(scale,scale,1f);}
}
