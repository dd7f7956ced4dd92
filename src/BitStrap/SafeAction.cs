/*
 * Keeps lists of callbacks without duplicates and invokes all of them. Each call is wrapped in its
 * own try/catch, so one callback that throws is logged and the rest still run. The plain variant
 * walks its live list backwards. The generic variant copies the list to an array first and passes
 * the same argument to every callback.
 */
namespace BitStrap
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public sealed class SafeAction
    {
        private readonly List<Action> _actions = new List<Action>();

        public int Count { get { return _actions.Count; } }

        public void Register(Action a)
        {
            // Contains compares delegates by target and method, so registering the same method on
            // the same object twice keeps a single entry.
            if (!_actions.Contains(a))
                _actions.Add(a);
        }

        public void Unregister(Action a)
        {
            if (_actions.Contains(a))
                _actions.Remove(a);
        }

        public void UnregisterAll()
        {
            _actions.Clear();
        }

        public void Call()
        {
            // Going from last to first means a callback that removes itself does not shift the
            // indexes still to be visited, so none is skipped.
            for (int i = _actions.Count - 1; i >= 0; i--)
            {
                try
                {
                    if(_actions[i] != null) _actions[i]();
                }
                catch (Exception e)
                {
                    // Only the stack trace is logged, not the exception message or type.
                    Debug.Log(e.StackTrace);
                }
            }
        }
    }

    public sealed class SafeAction<T>
    {
        private List<Action<T>> _actions = new List<Action<T>>();

        public int Count { get { return _actions.Count; } }

        public void Register(Action<T> a)
        {
            if (!_actions.Contains(a))
                _actions.Add(a);
        }

        public void Unregister(Action<T> a)
        {
            _actions.Remove(a);
        }

        public void UnregisterAll()
        {
            _actions.Clear();
        }

        public void Call(T p1)
        {
            // The snapshot means callbacks added or removed while Call runs only take effect on
            // the next Call.
            var actions = _actions.ToArray();
            for (int i = 0; i < actions.Length; i++)
            {
                try
                {
                    if(actions[i] != null) actions[i](p1);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
