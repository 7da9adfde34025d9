// Frames in real time for tests that wait on other processes or sockets.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

public static class Frames
{
    // Frames in real time until the condition holds.
    public static void Until(Func<bool> done, double seconds)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            Host.Frame((float)(now - last));
            last = now;
        }
    }
}
