/*
 * Boots the game with GameHost or Play, moves simulated time forward with waits and scripted
 * lines, and checks status, curtain, printed screen text and saved stats.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class HostTests
{
    [Fact]
    public void TheSceneLoadsAndGameControlReachesTheMainMenuThroughItsOwnStart()
    {
        Play.Start();

        Assert.Equal(GameControl.GameStatus.main, GameControl.instance.status);
        Assert.True(GameControl.instance.eventSystem.activeSelf);
        Assert.True(Curtain.instance == null);
        string screen = GameHost.Screen();
        Assert.Contains("PlayText: Play", screen);
        Assert.Contains("Record: Record 0", screen);
        Assert.Contains("Level: 1", screen);
        // Every mission panel must show a filled-in description with no leftover brace
        // placeholder, and must start at zero progress.
        Assert.All(QuestController.instance.missionPanels, m =>
        {
            Assert.DoesNotContain("{", m.description.text);
            Assert.Contains("Description: " + m.description.text, screen);
            Assert.Contains("ProgressText: 0 / ", screen);
        });
    }

    [Fact]
    public void ANewPlayerIsTakenIntoTheFirstRoundWhenTheCurtainEnds()
    {
        Play.Start(returningPlayer: false);

        Assert.Equal(GameControl.GameStatus.playing, GameControl.instance.status);
        Assert.True(Cooking.instance.game.activeSelf);
        Assert.Contains("client ", GameHost.Screen());
    }

    [Fact]
    public void ALongLoadStillEndsTheCurtainOneSlideAfterTheLoaderFinishes()
    {
        // Timeline: the loader is marked unfinished 2.5 seconds in and finished four seconds
        // later, and 1.3 more seconds must be enough for the curtain to be removed.
        GameHost.Start(null, 1);
        GameHost.Wait(2.5f);
        Curtain.finished = false;
        GameHost.Wait(4);
        Curtain.finished = true;
        GameHost.Wait(1.3f);

        Assert.True(Curtain.instance == null);
        Assert.True(GameControl.instance.eventSystem.activeSelf);
    }

    [Fact]
    public void TouchesWaitForTheCurtainAndWrongLinesPrintAnErrorAndTheGameGoesOn()
    {
        GameHost.Start(null, 1);
        // Before the curtain ends, a touch is not acted on and the output says so.
        Assert.Contains("touch ignored", Play.Lines("GameControl.Store"));

        GameHost.Wait(8);
        string output = Play.Lines("GameControl.NoSuchButton", "NoSuchType.Click", "dance", "wait x", "GameControl.NextScenario");

        // Split gives one more piece than there are tags, so the four bad lines each print one
        // error, while the valid last line still moves the scenario.
        Assert.Equal(4, output.Split("[error]").Length - 1);
        Assert.Equal(1, GeneralStats.actualScenario.content);
    }

    [Fact]
    public void WhatARunChangedIsThereInTheNextRunOnTheSameSaveFile()
    {
        // A fresh temporary save path keeps this run apart from other tests, and the finally block
        // deletes it.
        string save = Path.Combine(Path.GetTempPath(), "game-save-" + System.Guid.NewGuid() + ".json");
        try
        {
            GameHost.Start(save, 1);
            GameHost.Wait(8);
            Play.Lines("wait 0.5", "serve burger 7 3");
            GameHost.Wait(90);

            // Starting again on the same file must bring back the completed order and the new
            // record.
            GameHost.Start(save, 1);
            GameHost.Wait(8);

            Assert.Equal(1, GeneralStats.ordersCompleted.content);
            Assert.Equal(GameControl.GameStatus.main, GameControl.instance.status);
            Assert.Contains("Record: Record 1", GameHost.Screen());
        }
        finally
        {
            File.Delete(save);
        }
    }
}
