// Stand-in for the engine's UnityEngine.ComputeBuffer: a buffer for shaders that keeps a copy of the data
// set on it; no GPU is involved.
using System;

namespace UnityEngine
{
    public sealed class ComputeBuffer
    {
        Array m_Data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
        }

        public int count { get; private set; }

        public void SetData(Array data) { m_Data = data != null ? (Array)data.Clone() : null; }

        public void Release() { m_Data = null; count = 0; }
    }
}
