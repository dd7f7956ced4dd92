/*
 * Measures how long the application stayed out of focus and notifies subscribers when focus comes
 * back. Unity calls OnApplicationFocus. On focus loss it records the time of day in milliseconds.
 * On regain it computes the gap, then calls the list that takes the gap as a double, then the list
 * that takes no arguments.
 */
using System;
using BitStrap;
using UnityEngine;

public class AplicationFocusManager : MonoBehaviour
{
    /// <summary>
    /// Subscribers that receive the out-of-focus duration in milliseconds; filled by the
    /// RegisterAction(Action&lt;double&gt;) overload.
    /// </summary>
    private SafeAction<double> _loseFocusActions = new SafeAction<double>();
    /// <summary>
    /// Subscribers that are only told that focus returned, with no duration.
    /// </summary>
    private SafeAction _loseFocusActions2 = new SafeAction();

    private double _loseFocusTime;
    private double _gainFocusTime;
    private double _timeGameNotFocused;

    private void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {   
            _loseFocusTime = DateTime.Now.TimeOfDay.TotalMilliseconds;
        }
        else
        {
            _gainFocusTime = DateTime.Now.TimeOfDay.TotalMilliseconds;
            var timeDifference = _gainFocusTime - _loseFocusTime;
            // Only the time of day is stored, so a gap that crosses midnight comes out negative
            // and one day is added. Example: lost at 86,000,000 ms and regained at 400,000 ms
            // gives -85,600,000 + 86,400,000 = 800,000 ms.
            if (timeDifference < 0)
                timeDifference += TimeSpan.FromDays(1).TotalMilliseconds;
            
            // Timed subscribers run before untimed ones on each regain.
            _loseFocusActions.Call(timeDifference);
            _loseFocusActions2.Call();
            
        }
    }


    public void RegisterAction(Action<double> action)
    {
        _loseFocusActions.Register(action);
    }
    
    public void RegisterAction(Action action)
    {
        _loseFocusActions2.Register(action);
    }


    public void UnregisterAction(Action<double> action)
    {
        _loseFocusActions.Unregister(action);
    }

    public void UnregisterAction(Action action)
    {
        _loseFocusActions2.Unregister(action);
    }
}
