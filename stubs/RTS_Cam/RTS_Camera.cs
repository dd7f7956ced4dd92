// Stand-in for the RTS camera asset's RTS_Cam.RTS_Camera: a strategy-view camera that can follow a
// target. The camera is not moved here; the component keeps the target it was given.
using UnityEngine;

namespace RTS_Cam
{
    public class RTS_Camera : MonoBehaviour
    {
        /// <summary>The transform the camera follows, or null.</summary>
        public Transform targetFollow;

        public void SetTarget(Transform target) { targetFollow = target; }

        public void ResetTarget() { targetFollow = null; }
    }
}
