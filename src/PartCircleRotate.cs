/*
 * Swings the object's local yaw back and forth between -Angle and +Angle around zero on each
 * UpdateMe call, slowing near the ends.
 */
using UnityEngine;

public class PartCircleRotate : MonoBehaviour
{
    public GameObject RotatingPoint;
    public int Angle = 55;
    public int Speed = 20;
    public float Clamp = 0.5f;
    private bool _goingUp;
    private float _lastDeltaTime;

    public void UpdateMe()
    {
        Angle = Angle == 0 ? 55 : Angle;
        int direction = _goingUp ? 1 : -1;

        // Yaw above Angle is on the negative side, stored as 360 minus the offset; the last delta
        // time adds a small margin to this test.
        float divider = transform.localEulerAngles.y > Angle + _lastDeltaTime? 360 - transform.localEulerAngles.y: transform.localEulerAngles.y;
        // Strength is log base 0.5 of the offset over Angle, clamped to Clamp..1. With Angle 55, a
        // yaw of 27.5 gives 1, and a yaw of 55 gives 0, which is clamped to 0.5.
        float value = Mathf.Log(divider / Angle, 0.5f);
        value = float.IsNaN(value) ? 1 : value;
        float strength = Mathf.Clamp(value, Clamp, 1);
        float changeTheAngle = Time.deltaTime * direction * Speed * strength;
        transform.localEulerAngles += new Vector3(0, changeTheAngle, 0);

        if (_goingUp)
        {
            if (transform.localEulerAngles.y > Angle)
            {
                if (transform.localEulerAngles.y < 180)
                {
                    _goingUp = false;
                }
            }
        }

        if (!_goingUp)
        {
            if (transform.localEulerAngles.y < 360 - Angle)
            {
                if (transform.localEulerAngles.y > 180)
                {
                    _goingUp = true;
                }
            }
        }

        _lastDeltaTime = Time.deltaTime + float.Epsilon;

    }
}
