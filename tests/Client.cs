/*
 * Starts the program under test as a second dotnet process with its own preferences file, named
 * through LUDO_PREFS, and drives it by writing command lines to its standard input. Everything it
 * prints collects in one buffer that tests read with Output and empty with Clear. Dispose kills
 * the process if it still runs and deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>A second player: a process of the start, fed commands on its standard input.</summary>
public sealed class Client : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    readonly string prefs = Path.GetTempFileName();

    public Client(string prefsJson, params string[] commands)
    {
        File.WriteAllText(prefs, prefsJson);
        var start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["LUDO_PREFS"] = prefs;
        process = Process.Start(start);
        // Output lines arrive on another thread, so every use of the buffer takes the same lock as
        // Output and Clear.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        // Standard error is read and dropped so that a full pipe cannot stall the child process.
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        Send(commands);
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public void Clear() { lock (output) output.Clear(); }

    public void Send(params string[] commands)
    {
        foreach (var c in commands) process.StandardInput.WriteLine(c);
        process.StandardInput.Flush();
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
        File.Delete(prefs);
    }
}
