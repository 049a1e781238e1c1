// The player: does Unity's host part for the game's scripts. It registers the scenes it builds and
// the Resources prefabs, loads MainMenu (or --scene NAME) and runs frames in real time, applying
// the commands typed on standard input between frames (see Commands); Debug prints the log.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Game
{
    /// <summary>Registers the scenes and the Resources prefabs.</summary>
    public static void Register()
    {
        Scenes.Register();
    }

    /// <summary>Starts afresh: no objects, everything registered, the scene loaded.</summary>
    public static void Start(string scene = "MainMenu")
    {
        Host.Reset();
        Commands.QuitRequested = false;
        Register();
        Host.LoadScene(scene);
        Host.Frame();
    }

    static void Main(string[] args)
    {
        string scene = "MainMenu";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--scene") scene = args[i + 1];
        }
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        });
        reader.IsBackground = true;
        Start(scene);
        reader.Start();
        while (!Commands.QuitRequested && !Host.QuitRequested)
        {
            string line;
            if (lines.TryTake(out line) && line.Trim().Length > 0)
            {
                Console.WriteLine("> " + line.Trim());
                Console.Write(Commands.Run(line));
            }
            Host.Run(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30));
        }
        Console.Out.Flush();
        Environment.Exit(0);
    }
}
