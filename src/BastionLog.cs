/*
 * Loads the bastion log for the current save session from an XML file chosen by log type. When the
 * file is missing, it writes a fresh empty log first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class BastionLog : SiegeLog.SaveLog
{
    public List<BastionStatusHistory> BastionStatusHistory = new List<BastionStatusHistory>();
    public List<BastionBattleResultData> BattleResultsData = new List<BastionBattleResultData>();

    public static BastionLog Deserialize(int gameNumber, SiegeLog.SaveLogType logType)
    {
        try
        {
            var path = StaticTagFinder.SaveGameSystem.FileManager.GetCurrentSaveSessionDirectoryFullPath;
            path = Path.Combine(path, _fileNames[logType]);
            var bastionLog = new BastionLog();
            // The new empty log is written to disk first, so the next load finds a file, and that
            // same empty instance is returned.
            if (!File.Exists(path))
            {
                bastionLog.Serialize(gameNumber, logType);
                return bastionLog;
            }

            bastionLog = SiegeModSaver.LoadDataFromXml<BastionLog>(path, bastionLog);
            return bastionLog;
        }
        catch (Exception e)
        {
            // Any exception along the way is logged, and an empty, unsaved log is returned instead
            // of being thrown.
            Debug.LogErrorFormat("Error while creating bastion log: {0}", e.ToString());
            return new BastionLog();
        }
    }
}
