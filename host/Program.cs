// The start: does Unity's part (scenes, frames, input) and reads typed commands from stdin.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        Game.RecordStatics();
        // the game's web hosts go to the stand-in asset host (stubs/cdn) unless the environment names a map
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("JIGSAW_HOST_MAP")))
            Environment.SetEnvironmentVariable("JIGSAW_HOST_MAP", "*=http://127.0.0.1:" + new CdnServer().Start());
        Application.logMessageReceived += (message, stack, type) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
        Game.Start();
        string line;
        while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
            Console.Write(Game.Command(line));
        Game.Quit();
    }
}
