// The host's part: what Unity's player does with the scenes (README, "Start"). Builds the role's
// scene, then runs frames in real time, with the lines read from standard input run between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Settings settings;
        try { settings = Settings.Parse(args); }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message + "\nusage: dotnet run --project example -- server|controller|main_screen|client [--port N] [--discovery-port N] [--data FOLDER] ...");
            return 2;
        }
        Scenes.Build(settings);

        var lines = new ConcurrentQueue<string>();
        bool ended = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line);
            Volatile.Write(ref ended, true);
        }) { IsBackground = true, Name = "stdin" }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!Host.QuitRequested)
        {
            bool end = Volatile.Read(ref ended);
            string command;
            while (lines.TryDequeue(out command))
            {
                string output = Scenes.Execute(command);
                if (output.Length > 0) Console.WriteLine(output);
            }
            if (end) { Application.Quit(); break; } // the end of input quits, as closing the player does
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)Math.Min(now - last, 1.0 / 3)); // Unity's maximum delta time
            last = now;
            double wait = last + 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60) - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
        Host.Reset(); // the player destroys the scene as it quits: LogManager writes the rest of its log and its thread ends
        return 0;
    }
}
