// Runs the program as its start command does, in this process: a fresh data folder, then typed commands.
using System;
using System.IO;
using System.Linq;

static class Run
{
    /// A first launch on an empty data folder.
    public static void Fresh()
    {
        Environment.SetEnvironmentVariable("JIGSAW_DATA", Path.Combine(Path.GetTempPath(), "jigsaw-" + Guid.NewGuid().ToString("N")));
        Game.Start();
    }

    /// Quits and starts again on the same data folder.
    public static void Restart()
    {
        Game.Quit();
        Game.Start();
    }

    /// Runs the commands; one the program cannot take fails the test.
    public static string Do(params string[] lines)
    {
        string output = string.Concat(lines.Select(Game.Command));
        Xunit.Assert.DoesNotContain("cannot:", output);
        return output;
    }
}
