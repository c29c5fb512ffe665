/*
 * Runs the entry point as a new process would, with the console's output captured and its input
 * scripted to wait one second and quit. Main must return 0, the splash movie must be logged before
 * the Login scene, and Login must be the loaded level at the end.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartingTheProgramPlaysTheSplashAndLoadsLogin()
    {
        TextWriter stdout = Console.Out;
        TextReader stdin = Console.In;
        StringWriter output = new StringWriter();
        string data = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));
        // The statics a new process would start with; Main prints to the console.
        JobRun.Reset();
        Host.Out = null;
        try
        {
            Console.SetOut(output);
            Console.SetIn(new StringReader("wait 1\nquit\n"));
            Assert.Equal(0, Program.Main(new[] { "--data", data, "--account", "none" }));
        }
        finally
        {
            Console.SetOut(stdout);
            Console.SetIn(stdin);
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }
        string text = output.ToString();
        Assert.Contains("[movie] Splash/logo.mp4", text);
        Assert.Contains("U3DAutomation is not included in this build.", text);
        // Comparing positions in the output proves the movie is logged before Login loads.
        Assert.True(text.IndexOf("[scene] Login", StringComparison.Ordinal) > text.IndexOf("[movie] Splash/logo.mp4", StringComparison.Ordinal));
        Assert.Equal(2, Application.loadedLevel);
    }
}
