// Stand-in for the engine's UnityEngine.Animator, AnimatorStateInfo, AnimatorCullingMode and
// AnimatorUpdateMode: no animation is evaluated. The parameters are kept by name hash, so GetX returns
// what SetX stored (a trigger stays set until ResetTrigger, as no state machine consumes it); Play records
// the state of each layer, which GetCurrentAnimatorStateInfo reports; layer weights and settings are kept.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        /// <summary>States carry no tags here.</summary>
        public bool IsTag(string tag) { return false; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        [NonSerialized] Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool fireEvents { get; set; } = true;

        /// <summary>What the animation clips would give: the host's root-motion model (EngineHost.SetRootMotion), else zero.</summary>
        internal static Func<Animator, Vector3> s_RootMotion;

        public Vector3 velocity { get { return s_RootMotion != null && isActiveAndEnabled ? s_RootMotion(this) : Vector3.zero; } }
        public Vector3 angularVelocity { get { return Vector3.zero; } }

        public bool isInitialized { get { return runtimeAnimatorController != null && isActiveAndEnabled; } }

        /// <summary>A name's hash (CRC-32 of its UTF-8 bytes), the same for the same name.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return unchecked((int)(crc ^ 0xFFFFFFFFu));
        }

        // ---- parameters ----

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }

        /// <summary>Damping needs an evaluated graph: the value is set at once.</summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }

        public void SetTrigger(string name) { SetBool(name, true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }
        public void ResetTrigger(int id) { SetBool(id, false); }

        // ---- layers and states ----

        /// <summary>The controller's layers (one base layer when it names none).</summary>
        public int layerCount
        {
            get
            {
                RuntimeAnimatorController c = runtimeAnimatorController;
                return c != null && c.m_LayerNames.Count > 0 ? c.m_LayerNames.Count : 1;
            }
        }

        public string GetLayerName(int layerIndex)
        {
            RuntimeAnimatorController c = runtimeAnimatorController;
            if (c != null && layerIndex >= 0 && layerIndex < c.m_LayerNames.Count) return c.m_LayerNames[layerIndex];
            return layerIndex == 0 ? "Base Layer" : null;
        }

        /// <summary>The base layer always weighs 1; other layers start at 0.</summary>
        public float GetLayerWeight(int layerIndex)
        {
            float w;
            if (m_LayerWeights.TryGetValue(layerIndex, out w)) return w;
            return layerIndex == 0 ? 1f : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }

        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        /// <summary>Records the state; the time in it is not kept, as nothing is evaluated.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_States[layer < 0 ? 0 : layer] = new AnimatorStateInfo { m_Name = stateName };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return m_States.TryGetValue(layerIndex, out info) ? info : new AnimatorStateInfo();
        }

        /// <summary>Transitions are not run, so no layer is ever in one.</summary>
        public bool IsInTransition(int layerIndex) { return false; }

        /// <summary>Evaluates nothing.</summary>
        public void Update(float deltaTime) { }
    }
}
