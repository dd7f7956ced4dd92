// Stand-in for the engine's legacy UnityEngine.Animation, AnimationState and AnimationClip: clips are not
// played; the state of each clip name (its speed) is kept, made on first use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public sealed class AnimationClip : Object
    {
    }

    public sealed class Animation : Behaviour
    {
        [NonSerialized] Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        /// <summary>The default clip.</summary>
        public AnimationClip clip { get; set; }

        /// <summary>The state of the clip with this name.</summary>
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
