using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

/// <summary>The built host as its own process with its own save folder, as a player starts it.</summary>
public sealed class GameProcess : IDisposable
{
    readonly Process process;
    readonly StringBuilder stderr = new StringBuilder();
    public string DataDir { get; }

    public GameProcess(string dataDir = null)
    {
        DataDir = dataDir ?? NewDataDir();
        var info = new ProcessStartInfo("dotnet", $"Host.dll --data \"{DataDir}\"")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8,
        };
        process = Process.Start(info);
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (stderr) stderr.AppendLine(e.Data); };
        process.BeginErrorReadLine();
    }

    public static string NewDataDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"))).FullName;

    public string Stderr { get { lock (stderr) return stderr.ToString(); } }

    /// <summary>Sends one command and returns its answer (up to the empty line that ends it).</summary>
    public string Send(string command)
    {
        process.StandardInput.WriteLine(command);
        process.StandardInput.Flush();
        var answer = new StringBuilder();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && line.Length > 0) answer.AppendLine(line);
        return answer.ToString();
    }

    /// <summary>Whether stderr shows the text within five seconds (analytics points arrive over HTTP).</summary>
    public bool Logged(string text)
    {
        for (int i = 0; i < 50 && !Stderr.Contains(text); i++) Thread.Sleep(100);
        return Stderr.Contains(text);
    }

    /// <summary>Waits up to the given seconds for the program to end; true when it has (and its stderr is read).</summary>
    public bool Ended(int seconds = 20)
    {
        if (!process.WaitForExit(seconds * 1000)) return false;
        process.WaitForExit();
        return true;
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            try { process.StandardInput.Close(); } catch (IOException) { }
            if (!process.WaitForExit(20000)) process.Kill();
        }
        process.WaitForExit();
    }
}
