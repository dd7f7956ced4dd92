using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class defining events which can be used from inspector
/// </summary>
[System.Serializable]
public class ElviviaEvent : UnityEvent
{
}

/// <summary>
/// Class defining events which can be used from inspector
/// Used with a single parameter.
/// </summary>
[System.Serializable]
public class ElviviaEvent<T> : UnityEvent<T>
{
	
}
