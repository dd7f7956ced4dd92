using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the start program as a player does: a fresh process with its own data folder, commands typed
/// on its standard input; returns what it printed.
/// </summary>
public sealed class StartRun : IDisposable
{
    public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public string Output { get; private set; } = "";

    public StartRun() { Directory.CreateDirectory(DataDir); }

    /// <summary>Runs the script (one command a line) with the given launch arguments; the data folder stays between runs.</summary>
    public string Run(string script, params string[] args)
    {
        string start = Path.Combine(AppContext.BaseDirectory, "Start.dll");
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        info.ArgumentList.Add(start);
        foreach (string a in args) info.ArgumentList.Add(a);
        info.Environment["GAME_DATA_DIR"] = DataDir;
        info.WorkingDirectory = DataDir;
        using (Process p = Process.Start(info))
        {
            var stderr = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(script.Replace("\r", ""));
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(180000)) { p.Kill(); throw new TimeoutException("the start did not end:\n" + output); }
            Output = output + stderr.Result;
            return Output;
        }
    }

    public void Dispose()
    {
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
