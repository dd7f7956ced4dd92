// Part of the engine stand-in's materials: the named values that a Material, a MaterialPropertyBlock or
// the shader globals keep (floats, vectors and colours, textures, vector arrays, matrices). Kept in a list
// of plain entries so that Instantiate's field copy gives a copy its own values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    internal class MaterialProperty
    {
        public string name;
        public float number;
        public bool hasNumber;
        public Vector4 vector;
        public bool hasVector;
        public Texture texture;
        public Vector4[] vectorArray;
        public Matrix4x4 matrix = Matrix4x4.identity;

        public MaterialProperty Copy()
        {
            MaterialProperty p = (MaterialProperty)MemberwiseClone();
            if (vectorArray != null) p.vectorArray = (Vector4[])vectorArray.Clone();
            return p;
        }
    }

    [Serializable]
    internal class MaterialProperties
    {
        public List<MaterialProperty> entries = new List<MaterialProperty>();

        MaterialProperty Find(string name)
        {
            foreach (MaterialProperty p in entries)
                if (p.name == name) return p;
            return null;
        }

        MaterialProperty Get(string name)
        {
            MaterialProperty p = Find(name);
            if (p == null) { p = new MaterialProperty { name = name }; entries.Add(p); }
            return p;
        }


        public void Clear() { entries.Clear(); }

        public void CopyFrom(MaterialProperties other)
        {
            foreach (MaterialProperty p in other.entries)
            {
                MaterialProperty old = Find(p.name);
                if (old != null) entries.Remove(old);
                entries.Add(p.Copy());
            }
        }

        public void SetFloat(string name, float value) { MaterialProperty p = Get(name); p.number = value; p.hasNumber = true; }
        public float GetFloat(string name) { MaterialProperty p = Find(name); return p != null && p.hasNumber ? p.number : 0f; }
        public void SetVector(string name, Vector4 value) { MaterialProperty p = Get(name); p.vector = value; p.hasVector = true; }
        public Vector4 GetVector(string name) { MaterialProperty p = Find(name); return p != null && p.hasVector ? p.vector : Vector4.zero; }
        public void SetTexture(string name, Texture value) { Get(name).texture = value; }
        public Texture GetTexture(string name) { MaterialProperty p = Find(name); return p != null ? p.texture : null; }
        public void SetVectorArray(string name, Vector4[] values) { Get(name).vectorArray = values != null ? (Vector4[])values.Clone() : null; }
        public Vector4[] GetVectorArray(string name) { MaterialProperty p = Find(name); return p != null && p.vectorArray != null ? (Vector4[])p.vectorArray.Clone() : null; }
        public void SetMatrix(string name, Matrix4x4 value) { Get(name).matrix = value; }
    }
}
