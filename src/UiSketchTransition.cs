/*
 * Cross-fades a sketch image and fades a black overlay and a text window, stepping each fade in
 * coroutines that wait on real time so a zero time scale does not stop them. A sketch fade puts
 * the new sprite on NewSketch and raises its alpha while OldSketch's falls, then copies the sprite
 * to OldSketch and swaps their colors so the next fade starts from the same layout. The black and
 * text fades call the text-event manager at their opaque start to show or hide the event window or
 * change the description, and then fade out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiSketchTransition : MonoBehaviour
{
    public float TransitionSpeed = 1;

    public Image OldSketch;
    public Image NewSketch;

    /// <summary>
    /// Fade progress, clamped to [0, 1]. Its end value decides the direction of the next fade, so
    /// consecutive fades alternate between counting up and counting down.
    /// </summary>
    public float Transition;
    /// <summary>
    /// Either flag being true is also how FinishSketchTransitionIfCoroutineIsRunning tells that a
    /// sketch fade is in progress.
    /// </summary>
    private bool _transitionForward;
    private bool _transitionBackward;
    public float TransitionCurve;

    private const float _halfOfMaxTransition = 0.5f;

    public Image BlackWindow;
    private float _blackTransition;
    public float BlackTransitionSpeed = 1;

    public Image TextWindow;
    private float _textTransition;
    public float TextTransitionSpeed = 1;

    /// <summary>
    /// Both the wait between steps and the base step size, so fades advance per step rather than
    /// per elapsed second.
    /// </summary>
    private const float _waitTime = 0.01f;

    public Material DefaultTransitionMaterial;
    public Material ReverseTranstionMaterial;

    public List<Material> TypesOfTransitions;

    private Coroutine _sketchCoroutine;

    public Action OnTextWindowStoppedTransition;

    /// <summary>
    /// Looked up through StaticTagFinder on every access; the fade coroutines skip their calls when
    /// it is null.
    /// </summary>
    private UiTextEventsManager _uiWindowTextEvents => StaticTagFinder.UiExpeditionEventManager;

    public string CurrentSpriteName
    {
        get
        {
            if (NewSketch.sprite == null)
            {
                return string.Empty;
            }

            return NewSketch.sprite.name;
        }
    }

    public void LoadNewWithAnimationSprite(Sprite newSprite,
                                    Texture newTexture)
    {
        // Any running sketch fade is snapped to its end first, so its sprite is committed to
        // OldSketch and two fades don't step Transition at once.
        FinishSketchTransitionIfCoroutineIsRunning();

        if (newSprite != null &&
            NewSketch.sprite != newSprite)
        {
            NewSketch.sprite = newSprite;
            // Both materials receive the same texture under _FadeMask, so the two images share one
            // mask.
            OldSketch.material.SetTexture("_FadeMask", newTexture);
            NewSketch.material.SetTexture("_FadeMask", newTexture);

            // Continues from where the last fade ended: after a forward fade Transition is 1, so
            // this one runs backward from 1, and the call after that runs forward from 0 again.
            if (Transition > _halfOfMaxTransition)
            {
                Transition = 1;
                _transitionBackward = true;
            }
            else
            {
                Transition = 0;
                _transitionForward = true;
            }
            _sketchCoroutine = StartCoroutine(StartTransition());
        }
    }

    public void LoadNewWithAnimationSprite(string spritePath,
                                           string texturePath)
    {
        Sprite spriteIcon = StaticTagFinder.IODatabase.GetIconForPath(spritePath, false);
        Texture spriteTexture = StaticTagFinder.IODatabase.GetTextureForPath(texturePath);

        LoadNewWithAnimationSprite(spriteIcon, spriteTexture);
    }

    public void LoadNewDescription(string text)
    {
        StartCoroutine(TextTransition(text));
    }

    public void LoadNewSprite(Sprite sprite)
    {
        if (sprite != null)
        {
            NewSketch.sprite = sprite;
            OldSketch.sprite = sprite;
        }
    }

    public void HideEverything(bool hiding)
    {
        StartCoroutine(BlackTransition(hiding));
    }

    private void Transit()
    {
        if (OldSketch == null || NewSketch == null)
                return;

        Transition = Mathf.Clamp01(Transition);

        Color tempOld = OldSketch.color;

        Color tempNew = NewSketch.color;

        // In either direction NewSketch is the image gaining alpha: forward gives it Transition,
        // backward gives it 1 - Transition.
        if (_transitionForward)
        {
            tempOld.a = 1 - Transition;
            tempNew.a = Transition;
        }
        else if (_transitionBackward)
        {
            tempOld.a = Transition;
            tempNew.a = 1 - Transition;
        }
        OldSketch.color = tempOld;
        NewSketch.color = tempNew;
    }

    private IEnumerator StartTransition()
    {
        while(true)
        {
            if (OldSketch == null || NewSketch == null || NewSketch.sprite == OldSketch.sprite)
                yield break;

            if (_transitionForward || _transitionBackward)
            {
                // The step is largest at the midpoint and shrinks toward the ends. With
                // TransitionSpeed 1 and TransitionCurve 1 it is 0.01 × (1 − 0.5) = 0.005 at
                // Transition 0 and 0.01 at 0.5, so a full fade takes about 140 steps.
                if (_transitionForward)
                    Transition += _waitTime * TransitionSpeed * (1f - (Mathf.Abs(Transition - _halfOfMaxTransition) * TransitionCurve));
                else
                    Transition -= _waitTime * TransitionSpeed * (1f - (Mathf.Abs(Transition - _halfOfMaxTransition) * TransitionCurve));

                // Passing a bound ends the fade without a final Transit; FinishSketchTransition
                // then swaps colors so OldSketch takes NewSketch's alpha and NewSketch takes the
                // faded one.
                if (Transition > 1)
                {
                    FinishSketchTransition();
                    Transition = 1;
                    _transitionForward = false;
                    yield break;
                }
                else if (Transition < 0)
                {
                    FinishSketchTransition();
                    Transition = 0;
                    _transitionBackward = false;
                    yield break;
                }

                Transit();
            }

            // WaitForSecondsRealtime ignores Time.timeScale, and at most one step runs per frame,
            // so with a 0.01 s wait the fade's real duration follows the frame rate.
            yield return new WaitForSecondsRealtime(_waitTime);
        }
    }

    /// <summary>
    /// Decides from the direction flags, not from _sketchCoroutine, whether a fade is running, and
    /// snaps Transition to that direction's end value.
    /// </summary>
    public void FinishSketchTransitionIfCoroutineIsRunning()
    {
        if (_transitionForward)
        {
            StopCoroutine(_sketchCoroutine);
            FinishSketchTransition();
            Transition = 1;
            _transitionForward = false;
        }
        else if (_transitionBackward)
        {
            StopCoroutine(_sketchCoroutine);
            FinishSketchTransition();
            Transition = 0;
            _transitionBackward = false;
        }
    }

    public void FinishSketchTransition()
    {
        OldSketch.sprite = NewSketch.sprite;

        Color tempOld = OldSketch.color;
        OldSketch.color = NewSketch.color;
        NewSketch.color = tempOld;

        _sketchCoroutine = null;
    }

    /// <summary>
    /// Starts at 1 moving forward, so the first step always passes 1: the overlay turns opaque at
    /// once, the show or hide action runs behind it, and the loop then fades it out. With
    /// BlackTransitionSpeed 1 the first step gives 1.04, and each later step subtracts 0.01 + 0.01
    /// × 2 × (1 − value), from 0.01 at full black to 0.03 near clear.
    /// </summary>
    private IEnumerator BlackTransition(bool hiding)
    {
        Color tempBlack = BlackWindow.color;

        _blackTransition = 1.0f;

        var forward = true;

        while (true)
        {
            if (forward)
            {
                _blackTransition += _waitTime * BlackTransitionSpeed + _waitTime * Mathf.Abs(_blackTransition * 2 * 1.5f);
            }
            else
            {
                _blackTransition -= _waitTime * BlackTransitionSpeed + _waitTime * Mathf.Abs((1 - _blackTransition) * 2);
            }

            if (_blackTransition > 1)
            {
                forward = false;
                _blackTransition = 1;

                // Hiding also frees the camera before hiding the event window, and clears the text
                // window's alpha.
                if (hiding)
                {
                    if (_uiWindowTextEvents != null)
                    {
                        CameraSystem.UnblockCamera();
                        _uiWindowTextEvents.HideEventWindow();
                    }

                    var tempText = TextWindow.color;
                    _textTransition = 0;
                    tempText.a = _textTransition;
                    TextWindow.color = tempText;
                }
                else
                {
                    if (_uiWindowTextEvents != null)
                    {
                        _uiWindowTextEvents.ShowEventWindow();
                    }
                }
            }
            else if (_blackTransition < 0)
            {
                tempBlack.a = 0;
                BlackWindow.color = tempBlack;

                yield break;
            }

            tempBlack.a = _blackTransition;
            BlackWindow.color = tempBlack;
            yield return new WaitForSecondsRealtime(_waitTime);
        }
    }

    /// <summary>
    /// Raises the text window's alpha from 0 to 1 over one second regardless of time scale, then
    /// clears everything at once through InstantHide.
    /// </summary>
    public void InitHideOnTimeSkipped()
    {
        LeanTween
            .value(gameObject,0f,1f, 1f)
            .setOnUpdate( (val) =>
            {
                Color tempText = TextWindow.color;
                tempText.a = val;
                TextWindow.color = tempText;
            })
            .setIgnoreTimeScale(true)
            .setOnComplete(InstantHide);
    }

    /// <summary>
    /// Zeroes both fade values and both alphas immediately and hides the event window; the camera
    /// is left as it is.
    /// </summary>
    public void InstantHide()
    {
        _blackTransition = 0;
        _textTransition = 0;
        var tempText = TextWindow.color;
        tempText.a = _textTransition;
        TextWindow.color = tempText;
        
        Color tempBlack = BlackWindow.color;
        tempBlack.a = 0;
        BlackWindow.color = tempBlack;
        
        _uiWindowTextEvents.HideEventWindow();
    }

    /// <summary>
    /// Same shape as the black fade: the first step passes 1, so the description is swapped while
    /// the text window is at full alpha. Alpha then falls by 0.005 × TextTransitionSpeed + 0.01 × 3
    /// × (1 − value) per step until it drops below 0, when OnTextWindowStoppedTransition fires.
    /// </summary>
    private IEnumerator TextTransition(string text)
    {
        Color tempText = TextWindow.color;

        _textTransition = 1.0f;

        var forward = true;

        while (true)
        {
            if (forward)
            {
                _textTransition += 0.005f * TextTransitionSpeed + _waitTime * Mathf.Abs(_textTransition * 2);
            }
            else
            {
                _textTransition -= 0.005f * TextTransitionSpeed + _waitTime * Mathf.Abs((1 - _textTransition) * 3);
            }

            if (_textTransition > 1)
            {
                forward = false;
                _textTransition = 1;
                if (_uiWindowTextEvents != null)
                {
                    _uiWindowTextEvents.ChangeDescription(text);
                }
            }
            else if (_textTransition < 0)
            {
                OnTextWindowStoppedTransition?.Invoke();
                
                yield break;
            }

            tempText.a = _textTransition;
            TextWindow.color = tempText;
            yield return new WaitForSecondsRealtime(_waitTime);
        }
    }
}
