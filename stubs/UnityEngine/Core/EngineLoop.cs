// Stand-in for the engine's player loop: calls the scripts' messages (Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) through reflection on
// their names, runs coroutines and Invoke/InvokeRepeating, advances Time and destroys at frame end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineLoop
    {
        // Behaviours whose OnEnable ran and OnDisable did not: they get Start/Update/LateUpdate/FixedUpdate.
        static readonly List<MonoBehaviour> s_Active = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();
        internal static readonly List<Action> s_FrameStartActions = new List<Action>();
        internal static readonly List<Action> s_UpdateHooks = new List<Action>();
        static int s_DeferDepth;
        internal static int s_Suspend;
        internal static bool s_QuitRequested;
        internal static bool s_Quitted;

        class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Rate;
        }

        // ---- message dispatch ----

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            MethodInfo m;
            if (s_Methods.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static bool HasMethod(MonoBehaviour mb, string name)
        {
            return FindMessage(mb.GetType(), name) != null || FindOneArg(mb.GetType(), name) != null;
        }

        static MethodInfo FindOneArg(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == 1) return m;
            return null;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null) return;
            object r = Invoke(mb, m, null);
            if (r is IEnumerator routine && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
        }

        /// <summary>Calls a parameterless message on any object (a ScriptableObject's Awake, say).</summary>
        internal static void CallPlain(object target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m != null) Invoke(target, m, null);
        }

        internal static object CallByName(MonoBehaviour mb, string name, object arg, bool returnValue)
        {
            MethodInfo m = FindOneArg(mb.GetType(), name);
            if (m != null) return Invoke(mb, m, new[] { arg });
            m = FindMessage(mb.GetType(), name);
            if (m == null)
            {
                for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (m == null)
            {
                Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " that doesn't exist.");
                return null;
            }
            return Invoke(mb, m, null);
        }

        // ---- lifecycle ----

        internal static void OnComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || s_Suspend > 0) return;
            if (s_DeferDepth > 0) { s_Pending.Add(mb); return; }
            if (mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_Awoken || mb.m_Destroyed) return;
            mb.m_Awoken = true;
            Call(mb, "Awake");
            if (!mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled || mb.m_Destroyed) return;
            mb.m_OnEnableCalled = true;
            s_Active.Add(mb);
            Call(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            s_Active.Remove(mb);
            Call(mb, "OnDisable");
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject root)
        {
            var result = new List<MonoBehaviour>();
            Collect(root, result);
            return result;
        }

        static void Collect(GameObject go, List<MonoBehaviour> result)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) result.Add(mb);
            foreach (Transform child in go.transform.m_Children.ToArray()) Collect(child.gameObject, result);
        }

        internal static void OnHierarchyActivated(GameObject go)
        {
            if (s_Suspend > 0) return;
            foreach (MonoBehaviour mb in Behaviours(go))
            {
                if (s_DeferDepth > 0) { s_Pending.Add(mb); continue; }
                if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.m_Awoken) Awaken(mb);
                else if (mb.enabled) Enable(mb);
            }
        }

        internal static void OnHierarchyDeactivating(GameObject go)
        {
            foreach (MonoBehaviour mb in Behaviours(go))
            {
                if (!mb.gameObject.activeInHierarchy) continue;
                Disable(mb);
                StopAllCoroutines(mb);
            }
        }

        internal static void OnHierarchyDeactivated(GameObject go)
        {
            foreach (MonoBehaviour mb in Behaviours(go))
            {
                Disable(mb);
                StopAllCoroutines(mb);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_GameObject == null || mb.m_GameObject.m_IsAsset || s_Suspend > 0) return;
            if (mb.enabled && mb.gameObject.activeInHierarchy)
            {
                if (s_DeferDepth > 0) s_Pending.Add(mb);
                else if (!mb.m_Awoken) Awaken(mb);
                else Enable(mb);
            }
            else if (!mb.enabled) Disable(mb);
        }

        internal static void TearDown(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            Disable(mb);
            StopAllCoroutines(mb);
            CancelInvoke(mb, null);
            s_Pending.Remove(mb);
            if (mb.m_Awoken) Call(mb, "OnDestroy");
        }

        internal static void TearDownGameObject(GameObject go)
        {
            List<MonoBehaviour> all = Behaviours(go).ToList();
            foreach (MonoBehaviour mb in all) Disable(mb);
            foreach (MonoBehaviour mb in all)
            {
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
                s_Pending.Remove(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
            }
            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.FinishDestroy();
        }

        /// <summary>Objects created inside are given Awake/OnEnable only when the outermost call ends, in creation order.</summary>
        internal static void Deferred(Action build)
        {
            s_DeferDepth++;
            try { build(); }
            finally { s_DeferDepth--; }
            if (s_DeferDepth == 0) FlushPending();
        }

        static void FlushPending()
        {
            while (s_Pending.Count > 0)
            {
                MonoBehaviour[] batch = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) continue;
                    if (!mb.m_Awoken) Awaken(mb);
                    else if (mb.enabled) Enable(mb);
                }
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object o) { s_DestroyQueue.Add(o); }

        internal static void ScheduleDestroy(Object o, float delay) { s_TimedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

        static void RunDestroyQueue()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch)
                    if (!o.m_Destroyed) o.DestroyNow();
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c.m_Done) return;
            bool more;
            try
            {
                more = c.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.m_Done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            c.m_Wait = y;
            c.m_YieldFrame = Time.frameCount;
            if (y is WaitForSeconds ws) c.m_ResumeAt = Time.time + ws.m_Seconds;
            else if (y is WaitForSecondsRealtime wr) c.m_ResumeAt = Time.realtimeSinceStartup + wr.waitTime;
            else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
            {
                Coroutine child = StartCoroutine(c.m_Owner, nested);
                c.m_Wait = child;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        enum Phase { Fixed, Update, EndOfFrame }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.m_Wait;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.m_ResumeAt;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return Time.frameCount > c.m_YieldFrame;
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner == null || c.m_Owner.m_Destroyed) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        {
            if (c == null || c.m_Owner != owner) return;
            Finish(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && c.m_Routine == routine) Finish(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && c.m_MethodName == methodName) Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == owner) Finish(c);
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = Time.time + Mathf.Max(0f, time), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            s_Invokes.RemoveAll(e => e.Target == mb && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return s_Invokes.Any(e => e.Target == mb && (method == null || e.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.Target == null || e.Target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.Time) continue;
                if (e.Rate < 0f) s_Invokes.Remove(e);
                else e.Time += Mathf.Max(e.Rate, 0.0001f);
                if (e.Target.gameObject.activeInHierarchy || e.Rate < 0f) CallByName(e.Target, e.Method, null, false);
            }
        }

        // ---- the frame ----

        static void ForEachActive(string message, bool startedOnly)
        {
            foreach (MonoBehaviour mb in s_Active.ToArray())
            {
                if (!mb.m_OnEnableCalled || mb.m_Destroyed) continue;
                if (startedOnly && !mb.m_Started) continue;
                Call(mb, message);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Active.ToArray())
            {
                if (mb.m_Started || !mb.m_OnEnableCalled || mb.m_Destroyed || DestroyPending(mb)) continue;
                mb.m_Started = true;
                Call(mb, "Start");
            }
        }

        /// <summary>A behaviour whose object (or an object above it) is to be destroyed at the end of this frame gets no
        /// Start, as a duplicate that destroys itself in Awake never starts.</summary>
        static bool DestroyPending(MonoBehaviour mb)
        {
            if (mb.m_DestroyQueued) return true;
            for (Transform t = mb.transform; t != null; t = t.parent)
                if (t.gameObject.m_DestroyQueued) return true;
            return false;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        internal static void Step(float unscaledDelta)
        {
            if (s_Quitted) return;
            Time.BeginFrame(unscaledDelta);
            Input.BeginFrame();
            foreach (Action a in s_FrameStartActions.ToArray()) a();
            SceneManager.ProcessPending();
            foreach (var d in s_TimedDestroys.ToArray())
                if (Time.time >= d.Value)
                {
                    s_TimedDestroys.Remove(d);
                    Object.Destroy(d.Key);
                }
            RunStarts();
            while (Time.NextFixedStep())
            {
                ForEachActive("FixedUpdate", true);
                Rigidbody.Step();
                ContactMessages.Step();
                ResumeCoroutines(Phase.Fixed);
            }
            Time.EndFixed();
            RunStarts();
            ForEachActive("Update", true);
            foreach (Action a in s_UpdateHooks.ToArray()) a();
            ResumeCoroutines(Phase.Update);
            RunInvokes();
            ForEachActive("LateUpdate", true);
            ResumeCoroutines(Phase.EndOfFrame);
            RunDestroyQueue();
            if (s_QuitRequested) Quit();
        }

        static void Quit()
        {
            if (s_Quitted) return;
            foreach (MonoBehaviour mb in s_Active.ToArray())
                if (!mb.m_Destroyed) Call(mb, "OnApplicationQuit");
            // Once this flag is set, Step returns at once, so no behaviour gets OnDisable or
            // OnDestroy after quitting in this stub, unlike Unity, which tears down the loaded
            // scene on quit and sends both.
            s_Quitted = true;
        }

        /// <summary>Destroys everything and clears all engine state.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in Object.s_Live.OfType<GameObject>().ToArray())
                if (!go.m_Destroyed && go.transform.parent == null) go.DestroyNow();
            Object.s_Live.Clear();
            s_Active.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_TimedDestroys.Clear();
            s_Pending.Clear();
            s_FrameStartActions.Clear();
            s_UpdateHooks.Clear();
            s_QuitRequested = s_Quitted = false;
            s_DeferDepth = s_Suspend = 0;
        }
    }
}
