// The start: does Unity's part (scenes, frames, input) and reads typed commands from stdin.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        Game.RecordStatics();
        Application.logMessageReceived += (message, stack, type) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
        Game.Start();
        string line;
        while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
            Console.Write(Game.Command(line));
        Game.Quit();
    }
}
