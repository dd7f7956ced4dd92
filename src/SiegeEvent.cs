using System;
using UnityEngine.Events;

/// <summary>
/// Event without arguments that can be set up in the inspector, like the events of ToggleParams
/// and DoubleClickDetector. Listeners run in the order they were added when it is invoked.
/// </summary>
[Serializable]
public class SiegeEvent : UnityEvent
{
}
