/*
 * Plays a notification button's entry and exit animations with LeanTween on unscaled time, so they
 * also run while the game is paused. On start the holder tweens up and then down to its resting
 * spot while the button widens, with the parent layout rebuilt on each tween update so siblings
 * shift along. A coroutine later snaps everything to the final values unless destruction has
 * begun. InitDestroyAnimation hides the holder, shrinks the width back and calls the supplied
 * callback once the shrink time has passed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NotificationButtonAnimation : MonoBehaviour
{
    event Action _destroyAction;

    public RectTransform ThisRect;
    public RectTransform HolderRect;

    [SerializeField] float _moveUpTime = 0.2f;

    [SerializeField] float _moveDownTime = 0.05f;

    [SerializeField] float _initDelay = 0.5f;

    [SerializeField] float _destroyTime = 0.2f;

    const float _minWidth = -23.5f;
    const float _maxWidth = 102;

    Vector2 _holderStartPos;

    Vector3 _endPos = new Vector3(50f, 0f, 0f);

    public bool DebugAnimation;

    bool _destroySequenceActive;

    RectTransform _parentRect;

    void Awake()
    {
        _parentRect = (RectTransform)transform.parent.transform;
        _holderStartPos = HolderRect.anchoredPosition;
    }

    void Start()
    {
        LeanTween.move(HolderRect, new Vector3(77f, 62f, 0f), _moveUpTime).setDelay(_initDelay).setIgnoreTimeScale(true);

        // The delay is the move-up time plus the initial delay, so the downward move starts when
        // the upward one ends: 0.5 + 0.2 = 0.7 s with the defaults.
        LeanTween.move(HolderRect, _endPos, _moveDownTime).setDelay(_moveUpTime + _initDelay).setIgnoreTimeScale(true);

        LeanTween.value(gameObject, _minWidth, _maxWidth, _initDelay)
            .setOnUpdate((float val) =>
            {
                ThisRect.SetWidth(val);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_parentRect);
            }).setIgnoreTimeScale(true);

        StartCoroutine(SetCorrectPositionWithDelay());
    }

    IEnumerator SetCorrectPositionWithDelay()
    {
        yield return new WaitForSecondsRealtime(_moveUpTime + _initDelay + 0.5f);

        // Skipped once destruction has started, so the snap cannot undo the shrinking width.
        if (_destroySequenceActive == false)
        {
            HolderRect.anchoredPosition = _endPos;
            ThisRect.SetWidth(_maxWidth);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_parentRect);
        }
    }

    public void InitDestroyAnimation(Action destroyAction)
    {
        _destroySequenceActive = true;
        _destroyAction = destroyAction;

        StartCoroutine(DestroySequence());
    }

    IEnumerator DestroySequence()
    {
        HolderRect.gameObject.SetActive(false);

        LeanTween.value(gameObject, _maxWidth, _minWidth, _destroyTime)
            .setOnUpdate((float val) =>
            {
                ThisRect.SetWidth(val);
                LayoutRebuilder.ForceRebuildLayoutImmediate(_parentRect);
            }).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(_destroyTime);
        _destroyAction();
    }
}
