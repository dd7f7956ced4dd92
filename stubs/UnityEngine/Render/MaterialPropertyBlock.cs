// Stand-in for the engine's UnityEngine.MaterialPropertyBlock: per-renderer values (and compute buffers)
// kept by name; Renderer.SetPropertyBlock keeps a copy of them.
namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        readonly MaterialProperties m_Props = new MaterialProperties();

        public void Clear() { m_Props.Clear(); m_Buffers.Clear(); }

        internal MaterialPropertyBlock Copy()
        {
            MaterialPropertyBlock b = new MaterialPropertyBlock();
            b.CopyFrom(this);
            return b;
        }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Props.CopyFrom(other.m_Props);
            foreach (var pair in other.m_Buffers) m_Buffers[pair.Key] = pair.Value;
        }

        static string N(int id) { return Shader.IdToName(id); }

        public void SetFloat(string name, float value) { m_Props.SetFloat(name, value); }
        public void SetFloat(int nameID, float value) { m_Props.SetFloat(N(nameID), value); }
        public float GetFloat(string name) { return m_Props.GetFloat(name); }
        public float GetFloat(int nameID) { return m_Props.GetFloat(N(nameID)); }
        public void SetInt(string name, int value) { m_Props.SetFloat(name, value); }
        public void SetInt(int nameID, int value) { m_Props.SetFloat(N(nameID), value); }
        /// <summary>
        /// No GetColor, GetVector or GetTexture is offered, unlike the engine's block; of the
        /// values set here, only floats can be read back.
        /// </summary>
        public void SetColor(string name, Color value) { m_Props.SetVector(name, value); }
        public void SetColor(int nameID, Color value) { m_Props.SetVector(N(nameID), value); }
        public void SetVector(string name, Vector4 value) { m_Props.SetVector(name, value); }
        public void SetVector(int nameID, Vector4 value) { m_Props.SetVector(N(nameID), value); }
        public void SetTexture(string name, Texture value) { m_Props.SetTexture(name, value); }
        public void SetTexture(int nameID, Texture value) { m_Props.SetTexture(N(nameID), value); }

        /// <summary>The buffers given to the block, by property name.</summary>
        readonly System.Collections.Generic.Dictionary<string, ComputeBuffer> m_Buffers = new System.Collections.Generic.Dictionary<string, ComputeBuffer>();

        public void SetBuffer(string name, ComputeBuffer value) { m_Buffers[name] = value; }
        public void SetBuffer(int nameID, ComputeBuffer value) { m_Buffers[N(nameID)] = value; }
    }
}
