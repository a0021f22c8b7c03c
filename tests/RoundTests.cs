/*
 * Plays rounds and checks what a round pays and counts, how a client's patience runs out, the
 * pause popup, the summary's level bar and reward popups, and ManageXP called directly. Play.Round
 * serves the given orders and waits for game over. Play.Summary then steps through the results,
 * closing popups. Each expected number follows from the XP, progress or coins a test sets before
 * starting.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RoundTests
{
    [Fact]
    public void ARoundPaysTipsCountsOrdersAndGivesTheClientCooksTheirProgress()
    {
        Play.Start();
        string output = Play.Round("burger 7 3 6 extra 0", "shake 0 2", "burger 7 extra 1 fire");

        // Three servings show ", +2s" three times.
        Assert.Equal(3, output.Split(", +2s").Length - 1);
        Assert.Equal(GameControl.GameStatus.gameOver, GameControl.instance.status);
        // Four orders: one from the returning-player setup plus three served. Tip coins are only
        // checked within 30 to 45, beside one gem.
        Assert.Equal(4, GeneralStats.ordersCompleted.content);
        Assert.Equal(3, GeneralStats.totalRecord.content);
        Assert.Equal(1, GeneralStats.hardCoins.content);
        Assert.InRange(GeneralStats.coins.content, 30, 45);
        // Cook 0 gains nothing while cooks 1 to 3 gain one each. Zone 0 gains 3 XP for three
        // orders.
        Assert.Equal(new[] { 0, 1, 1, 1 }, System.Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => GeneralStats.chefs[i].Progress()));
        Assert.Equal(3, GeneralStats.zonesActualXP.prefs[0].content);
        Assert.Equal(2, QuestController.achievements.Find(a => a.id == 3).progression.content);
        string screen = GameHost.Screen();
        Assert.Contains("Served: 3", screen);
        Assert.Contains("CoinsFromTips: " + GeneralStats.coins.content, screen);
        Assert.Contains("GemsFromTips: 1", screen);
    }

    [Fact]
    public void AClientGetsAngryThenVeryAngryAndLeavesUnservedWhenItsPatienceRunsOut()
    {
        Play.Start();
        Play.Lines("GameControl.PlayButton", "wait 1");
        // Counting from Play, the client is Normal at 1 s, Angry at 14.6, VeryAngry at 18.2, and
        // has left by 20.7.
        Assert.Contains("(Normal)", GameHost.Screen());

        Play.Lines("wait 13.6");
        Assert.Contains("(Angry)", GameHost.Screen());
        Play.Lines("wait 3.6");
        Assert.Contains("(VeryAngry)", GameHost.Screen());
        Play.Lines("wait 2.5");

        // The only order is unfinished with no client time left, so its client went unserved.
        List<Cooking.Order> orders = Cooking.instance.GetLastOrders();
        Assert.Single(orders);
        Assert.False(orders[0].finished);
        Assert.Equal(0f, orders[0].leftClientTime);
    }

    [Fact]
    public void AClientServedAsItComesInLeavesWithoutSlidingIn()
    {
        Play.Start();
        // The second client is served 0.55 seconds after the first, while it enters. The newest
        // client is the last child of clientsParent.
        Play.Lines("GameControl.PlayButton", "wait 1", "serve burger 7", "wait 0.55", "serve burger 7");
        Transform clients = Cooking.instance.clientsParent;
        Transform client = clients.GetChild(clients.childCount - 1);

        // 0.4 seconds later it is still at clientStart, having never slid in.
        Play.Lines("wait 0.4");

        Assert.Equal(Cooking.instance.clientStart, (Vector2)client.position);
    }

    [Fact]
    public void TheBackKeyPausesAndResumesAndLeavingTheRoundCountsNothing()
    {
        Play.Start();
        // In a round, the back key opens the pause popup and sets the time scale to 0. Pressing it
        // again resumes.
        Play.Lines("GameControl.PlayButton", "wait 1", "serve burger 7", "key Escape");
        Assert.True(Cooking.instance.pause.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);

        Play.Lines("key Escape");
        Assert.False(Cooking.instance.pause.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Leaving from the pause popup counts nothing: orders stay at 1 and the order list is
        // empty.
        Play.Lines("key Escape", "PausePopup.Leave", "wait 1");
        Assert.Equal(GameControl.GameStatus.main, GameControl.instance.status);
        Assert.Equal(1, GeneralStats.ordersCompleted.content);
        Assert.Empty(Cooking.instance.GetLastOrders());
    }

    [Fact]
    public void TheSummaryFillsTheLevelBarShowsTheRewardThenTheNewCookAndGoesBackToTheMenu()
    {
        Play.Start(before: () =>
        {
            // Zone XP 4 plus this round's 1 reaches the 5 that level 1 takes (see the ManageXP
            // test), giving the lettuce reward. Cook 1's progress 9 plus this order makes Bruno a
            // new cook.
            GeneralStats.zonesActualXP.prefs[0].SetValue(4, false);
            GeneralStats.chefs[1].AddProgress(9);
        });
        Play.Round("burger 7 3");
        string output = Play.Summary();

        Assert.Contains("IngredientPopup.Close", output);
        Assert.Contains("NewSkinPopupController.Close", output);
        Assert.Equal("lettuce", QuestController.instance.ingredientPopup.nameText.text);
        Assert.Equal("Bruno", QuestController.instance.skinPopup.nameText.text);
        Assert.True(GeneralStats.chefs[1].NewChef());
        Assert.Equal(1, GeneralStats.unlockedZoneIngredients[0].prefs[2].content);
        Assert.True(GameControl.instance.clienchefsPanel.videoButton.activeSelf);

        // The first game's Back shows no interstitial and marks the first game done. The menu then
        // shows level 2 and the cooks badge.
        Assert.DoesNotContain("[ads] interstitial", Play.Lines("ClienchefsGameOverController.Back", "wait 1"));
        Assert.True(GeneralStats.firstGameDone.content);
        Assert.Equal(GameControl.GameStatus.main, GameControl.instance.status);
        Assert.Equal("2", GameControl.instance.lvl.text);
        Assert.True(GameControl.instance.menuNotifications[1].enabled);
    }

    [Fact]
    public void AfterTheFirstGameGoingBackShowsAnInterstitialAndTheVideoDoublesTheRound()
    {
        Play.Start(before: () => GeneralStats.firstGameDone.SetValue(true, false));
        Play.Round("burger 7", "burger 7");
        Play.Summary();

        // The video plays a rewarded ad and doubles the round: zone XP 2 becomes 4 and cook 1's
        // progress 1 becomes 2. Its button then hides, and Back shows an interstitial now that the
        // first game is done.
        string output = Play.Lines("ClienchefsGameOverController.Video", "wait 1");
        Play.Summary();

        Assert.Contains("[ads] rewarded ad", output);
        Assert.Equal(4, GeneralStats.zonesActualXP.prefs[0].content);
        Assert.Equal(2, GeneralStats.chefs[1].Progress());
        Assert.False(GameControl.instance.clienchefsPanel.videoButton.activeSelf);
        Assert.Contains("[ads] interstitial", Play.Lines("ClienchefsGameOverController.Back"));
    }

    [Fact]
    public void ManageXPGainsLevelByLevelWithOneRewardPerLevelAndGivesWhatItStandsFor()
    {
        Play.Start();
        List<Cooking.Reward> rewards;
        // Levels 1 to 5 take 5, 8, 12, 16 and 20 XP. The extra 1 is left over, giving level 5 with
        // 1 XP and one reward per level.
        Cooking.instance.ManageXP(5 + 8 + 12 + 16 + 20 + 1, out rewards);

        Assert.Equal(new[] { 0, 3, 1, 0, 2 }, rewards.ConvertAll(r => r.type).ToArray());
        Assert.Equal(5, GeneralStats.zonesLevel.prefs[0].content);
        Assert.Equal(1, GeneralStats.zonesActualXP.prefs[0].content);
        // Among them are 100 coins and ingredient 4 of zone 0. The fifth reward's index 3 names
        // the shake state it unlocks.
        Assert.Equal(100, GeneralStats.coins.content);
        Assert.Equal(1, GeneralStats.unlockedZoneIngredients[0].prefs[4].content);
        Assert.Equal(3, rewards[4].index);
        Assert.Equal(1, GeneralStats.unlockedShakeState.prefs[3].content);

        // 4 more XP raise the level's XP to 5 without reaching a level, so no reward is given.
        Cooking.instance.ManageXP(4, out rewards);
        Assert.Empty(rewards);
        Assert.Equal(5, GeneralStats.zonesActualXP.prefs[0].content);
    }

    [Fact]
    public void TheSummarysHeartsFillEachLevelToTheTopAndEndAtTheXPLeft()
    {
        Play.Start(before: () => GeneralStats.zonesActualXP.prefs[0].SetValue(3, false));
        // 3 XP plus 12 orders makes 15. Level 1 takes 5, level 2 takes 8, and 2 of level 3's 12
        // remain. So the bar fills twice, once at each reward, and ends at 2/12.
        Play.Round("burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7", "burger 7");
        ClienchefsGameOverController summary = GameControl.instance.clienchefsPanel;
        List<float> atRewards = new List<float>();
        Play.Summary(() => atRewards.Add(summary.levelBar.fillAmount));

        Assert.Equal(2, atRewards.Count);
        Assert.All(atRewards, fill => Assert.Equal(1f, fill, 3));
        Assert.Equal(2f / 12f, summary.levelBar.fillAmount, 3);
        // Every client's text shows +4.
        Assert.All(summary.clientsExp, text => Assert.Equal("+4", text.text));
    }
}
