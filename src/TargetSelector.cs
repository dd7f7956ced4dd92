/*
 * On each left click, casts a ray from this camera through the mouse. If the hit object has
 * targetsTag, it becomes the RTS camera's target; any other hit resets the target. A click that
 * hits nothing changes nothing.
 */
using UnityEngine;
using RTS_Cam;

[RequireComponent(typeof(RTS_Camera))]
public class TargetSelector : MonoBehaviour
{
    private RTS_Camera cam;
    private Camera camera;
    public string targetsTag;

    void Start()
    {
        cam = gameObject.GetComponent<RTS_Camera>();
        // RequireComponent guarantees only RTS_Camera, so a Camera must also be on this object.
        camera = gameObject.GetComponent<Camera>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.CompareTag(targetsTag))
                {
                    cam.SetTarget(hit.transform);
                }
                else
                {
                    cam.ResetTarget();
                }
            }
        }
    }
}
