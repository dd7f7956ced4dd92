// Stand-in for the engine's UnityEngine.Collision: what an OnCollisionEnter message is given.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }

        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }

        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
