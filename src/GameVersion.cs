using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class to check if games was loaded from newer version (not yet defined in final save system).
/// </summary>
public class GameVersion
{
    /// <summary>
    /// The newest FormatterVersion, taken as the largest value defined in the enum.
    /// </summary>
    public FormatterVersion ActualGameVersion { get; private set; }

    public GameVersion()
    {
        ActualGameVersion = Enum.GetValues(typeof(FormatterVersion)).Cast<FormatterVersion>().Max();
    }

}
