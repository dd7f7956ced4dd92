using System;
using System.Security.Principal;
using System.Text;
using UnityEngine;

/// <summary>
/// Helper class for getting paths
/// </summary>
public static class SettingsHelper
{
	/// <summary>
	/// Reads txt file into strings
	/// </summary>
	public static string[] ReadFileToStringArray(string fileName)
	{
		System.IO.StreamReader reader = new System.IO.StreamReader(BuildDataPath(fileName));
		string                 wholeText = reader.ReadToEnd();
		char[]                 delimiterChars = {'\n', ':', '\r'};
		string[]               strings = wholeText.Split(delimiterChars);

		reader.Close();

		return strings;
	}

	public static string BuildDataPath(string fileName)
	{
		StringBuilder pathBuilder = new StringBuilder();
		pathBuilder.Append(GetDataPath());
		pathBuilder.Append("/");
		pathBuilder.Append(fileName);

		return pathBuilder.ToString();
	}

	public static string GetDataPath()
	{
		// The administrator check exists only on Windows; elsewhere the settings stay in the persistent data folder.
		WindowsPrincipal pricipal = OperatingSystem.IsWindows() ? new WindowsPrincipal(WindowsIdentity.GetCurrent()) : null;
		bool             hasAdministratorRight = pricipal != null && pricipal.IsInRole(WindowsBuiltInRole.Administrator);

		if (hasAdministratorRight == true)
		{
			return Application.dataPath;
		}

		return Application.persistentDataPath;
	}

	/// <summary>
	/// With required append also gets core game path without updating PlayerSettings class in editor mode
	/// </summary>
	public static string GetApplicationDataPath()
	{
		#if UNITY_EDITOR

		WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
		bool             hasAdministratorRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

		if (hasAdministratorRight == true)
		{
			return Application.dataPath;
		}

		#else
			WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
			bool             hasAdministratorRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

			if (hasAdministratorRight == true)
			{
				return Application.dataPath;
			}
		#endif

		return Application.persistentDataPath;
	}
}
