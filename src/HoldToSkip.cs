/*
 * Shows a fill circle while the right mouse button is held and raises OnSkip once the hold reaches
 * StopTime seconds of real time. Releasing the button resets both the timer and the circle.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HoldToSkip : MonoBehaviour
{
    private float _holdTime;
    public Image SkippingCircle;
    public float StopTime = 1f;

    public event Action OnSkip;

    private void Update()
    {
        float timeLeft = Time.realtimeSinceStartup - _holdTime;
        bool keyPressed = Input.GetMouseButton(1);
        if (keyPressed)
        {
            // The fill is the held time over StopTime; for example, 0.5 s held with StopTime 1
            // gives 0.5.
            SkippingCircle.fillAmount = timeLeft / StopTime;
            if (timeLeft >= StopTime)
            {
                SkippingCircle.fillAmount = 1;
                // OnSkip fires on every frame that the hold stays at or past StopTime, not just
                // once.
                if (OnSkip != null)
                {
                    OnSkip();
                }
            }
        }
        else
        {
            _holdTime = Time.realtimeSinceStartup;
            SkippingCircle.fillAmount = 0;
        }
    }
}
