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
    /// Plays a round in the current restaurant: each order is a host `serve` line's words, handed
    /// to the next client; then waits for time up.
    /// </summary>
    public static string Round(params string[] orders)
    {
        string output = Lines("GameControl.PlayButton");
        foreach (string order in orders)
        {
            output += Lines("wait 0.6", "serve " + order);
        }
        for (int i = 0; i < 300 && GameControl.instance.status != GameControl.GameStatus.gameOver; i++)
        {
            GameHost.Wait(1);
        }
        return output;
    }

    /// <summary>
    /// From the results through the clients' summary, closing each popup as it comes (after
    /// atReward, for a level's reward popup), until its continue button shows.
    /// </summary>
    public static string Summary(Action atReward = null)
    {
        string output = Lines("GameOverUI.Continue");
        for (int i = 0; i < 60 && !GameControl.instance.clienchefsPanel.continueButton.activeSelf; i++)
        {
            output += Lines("wait 1");
            QuestController quests = QuestController.instance;
            if (atReward != null && (quests.ingredientPopup.popup.activeSelf || quests.coinsPopup.popup.activeSelf))
            {
                atReward();
            }
            output += quests.ingredientPopup.popup.activeSelf ? Lines("IngredientPopup.Close") : string.Empty;
            output += quests.coinsPopup.popup.activeSelf ? Lines("CoinsPopup.Close") : string.Empty;
            output += quests.skinPopup.popup.activeSelf ? Lines("NewSkinPopupController.Close") : string.Empty;
        }
        return output;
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
