// Test harness: starts the example's scenes in-process on the engine stand-in, saves in a fresh folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    // Boots the named scene as the start does; a restart keeps the save folder of the last boot;
    // copyAssets runs it in a temp copy of Assets/, so that saved maps leave the repo's files alone
    public static void Boot(string scene = "Start", bool restart = false, bool copyAssets = false)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets", "Resources")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Directory.SetCurrentDirectory(dir);
        // The last boot's objects save into its own folder as they go (GlobalData.OnDestroy)
        Host.Reset();
        if (!restart)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("ballgame").FullName);
        }
        if (copyAssets)
        {
            string tmp = Directory.CreateTempSubdirectory("ballgame-assets").FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "Assets"), "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(tmp, Path.GetRelativePath(dir, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            Directory.SetCurrentDirectory(tmp);
        }
        UnityEngine.Random.InitState(7);
        Scenes.RegisterAll();
        Scenes.Open(scene);
    }

    // Runs typed commands as the start reads them
    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Commands.Run(line);
        }
    }

    // What the program prints while the action runs
    public static string Out(Action action)
    {
        StringWriter w = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(w);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return w.ToString();
    }

    public static string Out(params string[] lines)
    {
        return Out(() => Run(lines));
    }

    // The first live component of a type
    public static T Find<T>() where T : Component
    {
        foreach (GameObject go in Host.AllObjects)
        {
            T c = go.GetComponent<T>();
            if (c != null)
            {
                return c;
            }
        }
        return null;
    }
}
