/*
 * Keeps callbacks in a SortedList keyed by priority, using DuplicateKeyComparer, and invokes them
 * in that sorted order. Each callback is caught and logged separately. Unregistering while Call is
 * running is deferred until the pass ends, so the list is not changed mid-iteration.
 */
using System;
using System.Collections.Generic;

public class PioritizedSafeAction
{
  private bool _callingActions;
  readonly SortedList<int, Action> _actions = new SortedList<int, Action>(new DuplicateKeyComparer<int>());

  private List<Action> _delayedActionsToUnregister = new List<Action>();

  public int Count { get { return _actions.Count; } }

  public void Register(int priority, Action a)
  {
    // The check is by delegate, so registering the same callback again at another priority is
    // ignored.
    if(!_actions.ContainsValue(a))
      _actions.Add(priority, a);
  }

  public void Unregister(Action a)
  {
    // During Call, removals are queued instead of editing the list.
    if (_callingActions)
    {
      _delayedActionsToUnregister.Add(a);
      return;
    }

    int i = _actions.IndexOfValue(a);
    if (i >= 0)
    {
      _actions.RemoveAt(i);
    }
  }

  public void UnregisterAll()
  {
    _actions.Clear();
  }

  public void Call()
  {
    _callingActions = true;

    // The loop walks a copy, so registering during Call does not break enumeration and new entries
    // run next time.
    foreach (KeyValuePair<int,Action> a in new List<KeyValuePair<int,Action>>(_actions))
    {
      try
      {
        if(a.Value != null) a.Value();
      }
      catch (Exception e)
      {
        UnityEngine.Debug.LogError(e.StackTrace);
      }
    }

    _callingActions = false;
    // The flag is cleared first, so the queued Unregister calls remove directly instead of
    // queueing again.
    UnregisterDelayedActions();
  }

  private void UnregisterDelayedActions()
  {
    while (_delayedActionsToUnregister.Count > 0)
    {
      Unregister(_delayedActionsToUnregister[0]);
      _delayedActionsToUnregister.RemoveAt(0);
    }
  }

  public int Compare(Action action1, Action action2)
  {
    return -1;
  }
}
