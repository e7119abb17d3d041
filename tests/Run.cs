// Runs the program as its start command does, in this process: a fresh data folder, then typed commands.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

static class Run
{
    public static readonly CdnServer Cdn = new CdnServer();
    static readonly int Port = Cdn.Start();

    /// A new, empty data folder.
    public static string NewData()
    {
        string data = Path.Combine(Path.GetTempPath(), "jigsaw-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("JIGSAW_DATA", data);
        return data;
    }

    /// A first launch on an empty data folder, on a machine without internet (stubs/cdn not reached).
    public static void Fresh()
    {
        NewData();
        Environment.SetEnvironmentVariable("JIGSAW_NETWORK", "none");
        Environment.SetEnvironmentVariable("JIGSAW_HOST_MAP", "*=http://127.0.0.1:" + Port);
        Game.Start();
    }

    /// A first launch on an empty data folder (made ready by before), the game's hosts sent to stubs/cdn;
    /// the feed's update notice is waited for and closed.
    public static string Online(Action<string> before = null)
    {
        string data = NewData();
        before?.Invoke(data);
        Environment.SetEnvironmentVariable("JIGSAW_NETWORK", null);
        Environment.SetEnvironmentVariable("JIGSAW_HOST_MAP", "*=http://127.0.0.1:" + Port);
        Game.Start();
        Until(() => SceneMain.Instance.TheMessageBoxBehaviour.IsActive);
        Do("press MessageBoxBehaviour.Button1");
        return data;
    }

    /// Quits and starts again on the same data folder.
    public static void Restart()
    {
        Game.Quit();
        Game.Start();
    }

    /// Runs the commands; each must be taken without a word.
    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Assert.Equal("", Game.Command(line));
    }

    /// Frames pass until the condition holds (30 s of frames at the most).
    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++) { Game.Command("wait 0.1"); Thread.Sleep(1); }
        Assert.True(done());
    }
}
