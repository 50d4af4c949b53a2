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
        // One frame, so the first screen shows the scene after its Start as a device would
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
    }
}
