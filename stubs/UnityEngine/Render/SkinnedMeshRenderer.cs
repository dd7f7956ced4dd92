// Stand-in for the engine's UnityEngine.SkinnedMeshRenderer: a renderer with a mesh, its bone transforms
// and root bone, kept as values (no skinning).
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }

        internal override Mesh LocalMesh() { return sharedMesh; }
    }
}
