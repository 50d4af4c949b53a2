// Test harness: starts the example's scenes in-process on the engine stand-in, saves in a fresh folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    // Boots the named scene as the start does; a restart keeps the save folder of the last boot
    public static void Boot(string scene = "Start", bool restart = false)
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "Assets", "Resources")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        Directory.SetCurrentDirectory(dir);
        if (!restart)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory("ballgame").FullName);
        }
        Host.Reset();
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
