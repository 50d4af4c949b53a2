// The start: registers the scenes built in code, opens the first one and runs the typed commands of standard input.
using System;

public static class Program
{
    // dotnet run --project example [-- SCENE]: "Start" (default) boots into the menu, "MapEditor"
    // opens the editor, "Menu" or "Game" boot into that scene
    public static void Main(string[] args)
    {
        Scenes.RegisterAll();
        Scenes.Open((args.Length > 0) ? args[0] : "Start");
        // Two frames: in the first the boot asks for its next scene, which is built at the frame's end, so its
        // Starts run in the second; the first screen then shows it as a device would
        UnityEngine.Host.Step();
        UnityEngine.Host.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Commands.Run(line))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                // As the editor's console would: the error is shown and the game goes on
                Console.WriteLine("Error: " + e);
            }
        }
        // As the engine's quit: every live object is disabled and destroyed, so what the game saves on its way out is saved
        UnityEngine.Host.Reset();
    }
}
