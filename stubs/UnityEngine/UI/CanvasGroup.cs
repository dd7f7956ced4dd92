// Stand-in for the engine's UnityEngine.CanvasGroup: alpha, interactable and raycast blocking for a
// UI subtree. Selectables below a group whose interactable is false are not interactable, and the
// device's clicks do not reach a subtree whose group does not block raycasts, as in the engine.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;
        bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }

        /// <summary>Whether the enabled groups on <paramref name="t"/> and above allow interaction
        /// (interactable) or raycasts (blocksRaycasts), stopping at a group that ignores its parents.</summary>
        internal static bool GroupsAllow(Transform t, bool raycasts)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.isActiveAndEnabled) continue;
                    if (raycasts ? !g.blocksRaycasts : !g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) return true;
            }
            return true;
        }
    }
}
