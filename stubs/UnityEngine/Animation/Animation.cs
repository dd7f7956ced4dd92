// Stand-in for the engine's legacy UnityEngine.Animation and AnimationState: clips are not played; the
// state of each clip name (its speed) is kept, made on first use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour
    {
        [NonSerialized] Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        /// <summary>The state of the clip with this name; the empty name is the default clip.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_States.TryGetValue(name ?? "", out s))
                {
                    s = new AnimationState();
                    m_States[name ?? ""] = s;
                }
                return s;
            }
        }
    }
}
