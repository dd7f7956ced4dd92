// Stand-in for the engine's UnityEngine.AI.NavMeshPath: the corners of a path and its status.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }

        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

        /// <summary>
        /// Unity's NavMeshPath has no such member; in this stub a path gets its corners and status
        /// only through this internal call.
        /// </summary>
        internal void Set(Vector3[] corners, NavMeshPathStatus status)
        {
            m_Corners = (Vector3[])corners.Clone();
            this.status = status;
        }

        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = System.Math.Min(results.Length, m_Corners.Length);
            System.Array.Copy(m_Corners, results, n);
            return n;
        }

        public void ClearCorners()
        {
            m_Corners = new Vector3[0];
            status = NavMeshPathStatus.PathInvalid;
        }
    }
}
