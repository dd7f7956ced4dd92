/*
 * Thin wrappers that forward error messages to Unity's Debug.LogError.
 */
using UnityEngine;

public static class BuildDebug
{
	public static void LogError(string error)
	{
		Debug.LogError(error);
	}

	public static void LogError(string error, Object context)
	{
		Debug.LogError(error, context);
	}
}
