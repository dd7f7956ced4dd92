/*
 * Reads the process's command-line arguments, treating an argument as a flag and the token after
 * it as that flag's value.
 */
using System;

public static class CommandLineArgs
{
	public static readonly string Console = "-debugConsole";

	/// <summary>
	/// Returns the value after the first match, or null if the flag is absent or is the last token.
	/// </summary>
	public static string GetArg(string name)
	{
		string[] commandLineArgs = Environment.GetCommandLineArgs();
		for (int i = 0; i < commandLineArgs.Length; i++)
		{
			if (commandLineArgs[i] == name && commandLineArgs.Length > i + 1)
			{
				return commandLineArgs[i + 1];
			}
		}
		return null;
	}

	/// <summary>
	/// Counts matches in one pass to size the array, then fills it in a second. For "-x a -x b" it
	/// returns ["a", "b"]; for "-x -x a" it returns ["-x", "a"], since the following token is taken
	/// as it is.
	/// </summary>
	public static string[] GetArgs(string name)
	{
		string[] commandLineArgs = Environment.GetCommandLineArgs();
		int valueCount = 0;
		for (int i = 0; i < commandLineArgs.Length; i++)
		{
			if (commandLineArgs[i] == name && commandLineArgs.Length > i + 1)
			{
				valueCount++;
			}
		}
		string[] values = new string[valueCount];
		valueCount = 0;
		for (int j = 0; j < commandLineArgs.Length; j++)
		{
			if (commandLineArgs[j] == name && commandLineArgs.Length > j + 1)
			{
				values[valueCount++] = commandLineArgs[j + 1];
			}
		}
		return values;
	}

	public static bool HasArg(string name)
	{
		string[] commandLineArgs = Environment.GetCommandLineArgs();
		for (int i = 0; i < commandLineArgs.Length; i++)
		{
			if (commandLineArgs[i] == name)
			{
				return true;
			}
		}
		return false;
	}
}
