/*
 * Reads the command line, starts the host, and then feeds it stdin line by line until the engine
 * sets quit or input ends; the prefs are saved at the end.
 */
using System;
using System.IO;

/// <summary>
/// The start: `dotnet run --project host [-- SAVEFILE] [--seed N]`, then typed lines on stdin.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cooking-game-save.json");
        int? seed = null;
        // '--seed N' sets the seed and any other argument replaces the save path, with the last
        // one winning; a trailing '--seed' with nothing after it becomes the save path.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--seed" && i + 1 < args.Length)
            {
                seed = int.Parse(args[++i]);
            }
            else
            {
                save = args[i];
            }
        }
        Console.WriteLine("[host] save file: " + save);
        GameHost.Start(save, seed);
        string line;
        while (!UnityEngine.EngineLoop.quit && (line = Console.ReadLine()) != null)
        {
            GameHost.Execute(line);
        }
        UnityEngine.PlayerPrefs.Save();
        return 0;
    }
}
