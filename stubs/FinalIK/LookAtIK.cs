// Stand-in for the Final IK package's RootMotion.FinalIK.LookAtIK: turns a character's head and
// spine toward a target. No bones are posed here; the component keeps its solver's target.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    /// <summary>The look-at settings: what to look at.</summary>
    [System.Serializable]
    public class IKSolverLookAt
    {
        public Transform target;
    }
}
