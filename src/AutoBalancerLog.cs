/*
 * Keeps auto balancer history as one record of text logs per day and loads it from an XML file in
 * the current save session directory. Deserialize picks the file name from the log type. When the
 * file is absent, it writes out a new empty log and returns it. On any exception it logs the error
 * and returns an empty log that is held only in memory.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;


[Serializable]
public class AutoBalancerHistoryData
{
    public int Day;

    public string RatTrapsLog;
    public string WeatherLog;
    public string WeatherAutobalancerLog;
    public string BattlePacingLog;
    public string BombardmentLog;
}

public class AutoBalancerLog : SiegeLog.SaveLog
{
    public List<AutoBalancerHistoryData> AutoBalancerHistoryData = new List<AutoBalancerHistoryData>();

    public static AutoBalancerLog Deserialize(int gameNumber, SiegeLog.SaveLogType logType)
    { 
        try
        {
            string path = StaticTagFinder.SaveGameSystem.FileManager.GetCurrentSaveSessionDirectoryFullPath;
            path = Path.Combine(path, _fileNames[logType]);

            var autoBalancerLog = new AutoBalancerLog();

            if (!File.Exists(path))
            {
                // Writing the empty log first means the next Deserialize call finds a file and
                // loads it.
                autoBalancerLog.Serialize(gameNumber, logType);
                return autoBalancerLog;
            }
            autoBalancerLog = SiegeModSaver.LoadDataFromXml(path, autoBalancerLog);

            return autoBalancerLog;
        }
        catch(Exception e)
        {
            // Failures are reported, not rethrown, so callers always receive a log object.
            UnityEngine.Debug.LogErrorFormat("Error while creating auto balancer log: {0}", e.ToString());
            return new AutoBalancerLog();
        }
    }
}
