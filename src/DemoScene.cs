/*
 * Wires two UI buttons that tilt the main camera's pitch to 45 or 90 degrees while keeping its yaw
 * and roll.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DemoScene : MonoBehaviour
{
    public Button btn45;
    public Button btn90;

    private void Start()
    {
        // The main camera is looked up only once, at Start.
        var camT = Camera.main.transform;
        btn45.onClick.AddListener(() => SetXRotation(camT, 45));
        btn90.onClick.AddListener(() => SetXRotation(camT, 90));
    }

    void SetXRotation(Transform t, float angle)
    {
        t.localEulerAngles = new Vector3(angle, t.localEulerAngles.y, t.localEulerAngles.z);
    }
}
