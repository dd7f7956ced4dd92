/*
 * Cycles the main-menu sketch images. SketchesRoutine loops forever: it picks a random sketch
 * other than the one on screen and a random fade texture, hands them to UiSketchTransition, then
 * waits eight seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class UiMainMenuSketchesController : MonoBehaviour
{
    public List<Texture> TransitionFadeTextures;
    public List<Sprite> Sketches;
    public UiSketchTransition UiSketchTransition;
    public Animator SketchAnimator;

    private WaitForSeconds _changeWaitTime = new WaitForSeconds(8f);
    
    public void Start()
    {
    }

    private void InitSkeetchesTransitionLoop()
    {
        SketchAnimator.enabled = true; 
        StartCoroutine(SketchesRoutine());
    }

    private IEnumerator SketchesRoutine()
    {
        while (true)
        {
            var sketches = new List<Sprite>(Sketches);
            // Excluding the current sprite by name keeps the same sketch from being picked twice
            // in a row.
            sketches.RemoveAll((x) => x.name.Equals(UiSketchTransition.CurrentSpriteName));
            UiSketchTransition.LoadNewWithAnimationSprite(
                sketches.GetRandomObject(),
                TransitionFadeTextures.GetRandomObject());
            yield return _changeWaitTime;
        }
    }
}
