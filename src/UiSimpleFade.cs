/*
 * Fades an Image's alpha from 1 to 0 over Speed seconds and, when Loop is set, back to 1 and on
 * again. Without Loop, one fade-out runs. StartFade stops any running fade before starting a new
 * one, and disabling the object stops it, so only one coroutine writes the alpha.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiSimpleFade : MonoBehaviour
{
    public Image Image;
    public float Speed = 1;

    public bool StartOnEnable;
    public bool Loop;

    Coroutine _fade;

    private void OnEnable()
    {
        if (StartOnEnable)
        {
            StartFade();
        }
    }

    private void OnDisable()
    {
        StopFade();
    }

    public void StartFade()
    {
        if(_fade != null)
        {
            StopFade();
        }
        _fade = StartCoroutine(FadeImage(true));
    }

    public void StopFade()
    {
        if(_fade != null)
        {
            StopCoroutine(_fade);
            _fade = null;
        }
    }

    IEnumerator FadeImage(bool fadeAway)
    {
        // alreadyIn lets the body run exactly once when Loop is false.
        bool alreadyIn = false;
        while(Loop || !alreadyIn)
        {
            alreadyIn = true;
            // fade from opaque to transparent
            if (fadeAway)
            {
                // The alpha is the time left divided by Speed. With Speed 2 and 0.5-second frames
                // it goes 1, 0.75, 0.5, 0.25, 0, after which i reaches -0.5 and the loop ends.
                for (float i = Speed; i >= 0; i -= Time.deltaTime)
                {
                    // set color with i as alpha
                    Color color = Image.color;
                    color.a = i / Speed;
                    Image.color = color;
                    yield return null;
                }

                // i usually steps past the end, so the final alpha is set exactly.
                Color finalColor = Image.color;
                finalColor.a = 0;
                Image.color = finalColor;
                fadeAway = !fadeAway;
            }
            else
            {
                // fade from transparent to opaque
                for (float i = 0; i <= Speed; i += Time.deltaTime)
                {
                    // set color with i as alpha
                    Color color = Image.color;
                    color.a = i / Speed;
                    Image.color = color;
                    yield return null;
                }

                // The same exact end value is set for the fade-in, here fully opaque.
                Color finalColor = Image.color;
                finalColor.a = 1;
                Image.color = finalColor;
                fadeAway = !fadeAway;
            }
        }
    }
}
