// Starts the example (the host's part) as a separate process, for tests that join several roles.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

public sealed class ExampleProcess : IDisposable
{
    readonly Process process;
    readonly List<string> lines = new List<string>();

    public ExampleProcess(string role, IDictionary<string, string> environment)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        info.ArgumentList.Add(role);
        foreach (var pair in environment)
            info.Environment[pair.Key] = pair.Value;
        process = new Process { StartInfo = info };
        process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public string Output { get { lock (lines) return string.Join("\n", lines); } }

    public int Mark { get { lock (lines) return lines.Count; } }

    public void Send(string line)
    {
        process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
    }

    // Waits until a line written after `from` matches, and returns it; fails after the timeout.
    public string WaitFor(Func<string, bool> match, double seconds = 15, int from = 0)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < deadline)
        {
            lock (lines)
            {
                var found = lines.Skip(from).FirstOrDefault(match);
                if (found != null) return found;
            }
            Thread.Sleep(50);
        }
        throw new TimeoutException("no matching line; output was:\n" + Output);
    }

    public string WaitFor(string text, double seconds = 15, int from = 0)
    {
        return WaitFor(l => l.Contains(text), seconds, from);
    }

    // Sends a command and returns the lines it printed once `text` shows among them.
    public string Command(string line, string text, double seconds = 10)
    {
        int mark = Mark;
        Send(line);
        WaitFor(text, seconds, mark);
        Thread.Sleep(100);
        lock (lines) return string.Join("\n", lines.Skip(mark));
    }

    // Ends the input, as the player's quit does; true if the process then ends by itself in time.
    public bool EndsWithin(double seconds)
    {
        process.StandardInput.Close();
        return process.WaitForExit((int)(seconds * 1000));
    }

    public void Dispose()
    {
        try { if (!process.HasExited) process.Kill(true); } catch (InvalidOperationException) { }
        process.WaitForExit(5000);
        process.Dispose();
    }
}
