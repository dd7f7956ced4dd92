// Stand-in for the engine's UnityEngine.Material: a shader reference and the named values set on it
// (floats, ints, colours, vectors, textures, arrays, matrices) and its keywords, kept so that a Get
// returns what a Set stored. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        MaterialProperties m_Props = new MaterialProperties();
        List<string> m_Keywords = new List<string>();

        Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props.CopyFrom(source.m_Props);
            m_Keywords.AddRange(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        static string N(int id) { return Shader.IdToName(id); }

        public void SetFloat(string name, float value) { m_Props.SetFloat(name, value); }
        public void SetFloat(int nameID, float value) { m_Props.SetFloat(N(nameID), value); }
        public float GetFloat(string name) { return m_Props.GetFloat(name); }
        public float GetFloat(int nameID) { return m_Props.GetFloat(N(nameID)); }

        // The engine keeps ints as floats on a material: GetFloat sees what SetInt stored and back.
        public void SetInt(string name, int value) { m_Props.SetFloat(name, value); }
        public void SetInt(int nameID, int value) { m_Props.SetFloat(N(nameID), value); }
        public int GetInt(string name) { return (int)m_Props.GetFloat(name); }
        public int GetInt(int nameID) { return (int)m_Props.GetFloat(N(nameID)); }

        public void SetColor(string name, Color value) { m_Props.SetVector(name, value); }
        public void SetColor(int nameID, Color value) { m_Props.SetVector(N(nameID), value); }
        public Color GetColor(string name) { return m_Props.GetVector(name); }
        public Color GetColor(int nameID) { return m_Props.GetVector(N(nameID)); }

        /// <summary>
        /// No GetVector is offered here, unlike the engine's Material; GetColor reads back the same
        /// entry that SetVector fills.
        /// </summary>
        public void SetVector(string name, Vector4 value) { m_Props.SetVector(name, value); }
        public void SetVector(int nameID, Vector4 value) { m_Props.SetVector(N(nameID), value); }

        public void SetTexture(string name, Texture value) { m_Props.SetTexture(name, value); }
        public void SetTexture(int nameID, Texture value) { m_Props.SetTexture(N(nameID), value); }
        /// <summary>
        /// Private here, whereas the engine's GetTexture is public; only the mainTexture getter
        /// reads through it.
        /// </summary>
        Texture GetTexture(string name) { return m_Props.GetTexture(name); }

        public void SetVectorArray(string name, Vector4[] values) { m_Props.SetVectorArray(name, values); }
        public void SetVectorArray(int nameID, Vector4[] values) { m_Props.SetVectorArray(N(nameID), values); }
        public Vector4[] GetVectorArray(string name) { return m_Props.GetVectorArray(name); }
        public Vector4[] GetVectorArray(int nameID) { return m_Props.GetVectorArray(N(nameID)); }

        public void SetColorArray(string name, Color[] values) { m_Props.SetVectorArray(name, Array.ConvertAll(values, c => (Vector4)c)); }
        public void SetColorArray(int nameID, Color[] values) { SetColorArray(N(nameID), values); }

        /// <summary>
        /// No GetMatrix is offered, unlike the engine's Material, so a matrix set here cannot be
        /// read back.
        /// </summary>
        public void SetMatrix(string name, Matrix4x4 value) { m_Props.SetMatrix(name, value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { m_Props.SetMatrix(N(nameID), value); }

        public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        /// <summary>Draws nothing; reports the pass as set.</summary>
        public bool SetPass(int pass) { return true; }
    }
}
