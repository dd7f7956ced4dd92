/*
 * Runs the credits sequence, with every tween ignoring time scale. After resetting both canvas
 * groups, it fades in the scroll view after DelayBeforeStartSec. It then scrolls from top to
 * bottom over a time proportional to content height, and finally fades the main panel out and
 * invokes the end action. BackButtonClick cuts this short, and OnDisable restores the scroll
 * position and main panel.
 */
using System;
using Siege;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class UiCredits : MonoBehaviour
{
    public float DelayBeforeStartSec = 1f;

    public float TextFadeInSec = 3f;
    public float MainPanelFadeOutSec = 1.5f;
    public LeanTweenType TextFadeInType = LeanTweenType.easeInExpo;
    public LeanTweenType MainPanelFadeOutType = LeanTweenType.easeInExpo;

    public float ScrollingSpeedMultiplier = 0.02f;

    public CanvasGroup MainPanelCanvasGroup;
    public CanvasGroup ScrollViewCanvasGroup;
    public Image ScrollViewHolderBackgroundImage;

    public RectTransform ScrollViewHolder;

    public RectTransform Content;
    public ScrollRect ScrollRect;

    public GameObject BackToMenuButtonGO;
    public GameObject ReturnToMenuButtonGO;

    private Action _onAnimationEndAction;

    #region Methods

    private void OnDisable()
    {
        // Y of 1 is the top of a ScrollRect, so the next run starts from the first line.
        ScrollRect.normalizedPosition = new Vector2(0, 1);

        ResetMainPanelCanvasGroup();
    }

    public void AnimateCredits(Action onFullyCompleted = null, bool initFromMainMenu = true)
    {
        // Without a callback, the end action tells the main menu the credits ended. The same
        // action runs after the fade-out or on BackButtonClick.
        _onAnimationEndAction = onFullyCompleted == null ? OnFadeOutHasBeenFinished : onFullyCompleted;

        // The flag picks the background, which back button shows and the holder position.
        ScrollViewHolderBackgroundImage.enabled = initFromMainMenu;

        BackToMenuButtonGO.SetActive(initFromMainMenu);
        ReturnToMenuButtonGO.SetActive(!initFromMainMenu);
        SetViewHolderRectTransformPosition(initFromMainMenu);
        
        // The main panel returns to alpha 1, and the scroll view to alpha 0 without raycasts, so
        // the fade-in starts from hidden.
        ResetMainPanelCanvasGroup();
        ResetScrollViewCanvasGroup();

        gameObject.SetActive(true);

        ScrollViewCanvasGroup.LeanAlpha(1f, TextFadeInSec)
        .setIgnoreTimeScale(true).setDelay(DelayBeforeStartSec).setEase(TextFadeInType);

        float contentHeight = Content.rect.height;
        // Example: a 2000-unit content height times 0.02 gives a 40-second scroll, which starts
        // after 1 + 3 = 4 seconds with the defaults.
        float scrollDuration = contentHeight * ScrollingSpeedMultiplier;

        LeanTween.value(this.gameObject, 1f, 0f, scrollDuration)
            .setOnUpdate((float val) =>
            {
                ScrollRect.normalizedPosition = new Vector2(0f, val);
            })
            .setIgnoreTimeScale(true)
            .setDelay(DelayBeforeStartSec + TextFadeInSec)
            .setOnComplete(OnScrollingHasBeenFinished);
    }

    private void SetViewHolderRectTransformPosition(bool initInMiddleScreen)
    {
        if (initInMiddleScreen)
        {
            ScrollViewHolder.anchoredPosition = new Vector2(20, 0);
        }
        else
        {
            ScrollViewHolder.anchoredPosition = new Vector2(90, 0);
        }
    }
    
    private void ResetMainPanelCanvasGroup()
    {
        MainPanelCanvasGroup.alpha = 1;
        MainPanelCanvasGroup.interactable = true;
        MainPanelCanvasGroup.blocksRaycasts = true;
        MainPanelCanvasGroup.ignoreParentGroups = false;
    }

    private void ResetScrollViewCanvasGroup()
    {
        ScrollViewCanvasGroup.alpha = 0;
        ScrollViewCanvasGroup.interactable = false;
        ScrollViewCanvasGroup.blocksRaycasts = false;
        ScrollViewCanvasGroup.ignoreParentGroups = false;
    }

    private void OnScrollingHasBeenFinished()
    {
        MainPanelCanvasGroup.LeanAlpha(0f, MainPanelFadeOutSec)
        .setIgnoreTimeScale(true).setEase(MainPanelFadeOutType).setOnComplete(_onAnimationEndAction);
    }

    private void OnFadeOutHasBeenFinished()
    {
        StaticTagFinder.MainMenu.OnCreditsEnd();
    }

    public void BackButtonClick()
    {
        // cancelAll stops every running LeanTween tween, not only these, and the end action then
        // runs without the fade-out. AnimateCredits must have run first so that the action is set.
        LeanTween.cancelAll();

        _onAnimationEndAction();
    }

    #endregion Methods
}
