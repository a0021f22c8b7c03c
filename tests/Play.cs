using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, from cleared PlayerPrefs and a freshly built scene, and types
/// the host's lines.
/// </summary>
public static class Play
{
    /// <summary>
    /// Through the loading curtain; a returning player (one completed order) lands in the main menu.
    /// </summary>
    public static void Start(bool returningPlayer = true, Action before = null)
    {
        GameHost.Start(null, 1);
        GameControl.upgradeNotified = false;
        MainMenuController.newScenario = -1;
        if (returningPlayer)
        {
            GeneralStats.ordersCompleted.SetValue(1, false);
        }
        before?.Invoke();
        GameHost.Wait(8);
    }

    /// <summary>
    /// Types the lines and returns what the host printed.
    /// </summary>
    public static string Lines(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in lines)
            {
                GameHost.Execute(line);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
