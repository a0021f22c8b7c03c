/*
 * Checks the daily quests, their chest, the paid and video resets, and the achievements. Progress
 * is set directly, then the quest and achievement buttons are pressed through the host. ReachAll
 * fills every active quest and redraws the missions panel. ClaimAllAndTheChest builds on it: it
 * claims each quest and then the chest, closing the popups that follow so the next lines reach the
 * panel. Tests that renew the quests call it again to reach the next chest.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
    static QuestController Quests { get { return QuestController.instance; } }

    /// <summary>
    /// Test setup: the three daily quests reached, as rounds would reach them.
    /// </summary>
    static void ReachAll()
    {
        foreach (QuestController.QuestInstance quest in Quests.activeQuests)
        {
            quest.progress.SetValue(quest.qty, false);
        }
        Quests.RefreshMissionsPanel();
    }

    static void ClaimAllAndTheChest()
    {
        ReachAll();
        // Each claim opens a coins popup, which is closed before the next press. The chest's
        // new-skin and coins popups are closed in that order.
        Play.Lines("QuestController.MissionButton 0", "CoinsPopup.Close", "QuestController.MissionButton 1", "CoinsPopup.Close",
            "QuestController.MissionButton 2", "CoinsPopup.Close", "QuestController.ClaimChest", "NewSkinPopupController.Close", "CoinsPopup.Close");
    }

    [Fact]
    public void ARoundThatMeetsADailyQuestLetsItBeClaimedForItsPrize()
    {
        Play.Start();
        string order;
        // The order matches the first quest's objective, and the round repeats it 25 times to
        // reach it.
        switch (Quests.activeQuests[0].objective)
        {
            case QuestController.Objective.Burguer: order = "burger 7"; break;
            case QuestController.Objective.Smoothie: order = "shake 0"; break;
            default: order = "burger 7 extra 1"; break;
        }
        Play.Round(Enumerable.Repeat(order, 25).ToArray());
        Play.Summary();
        // Back from the summary returns to the menu, where the reached quest's claim button is
        // live.
        Play.Lines("ClienchefsGameOverController.Back", "wait 1");
        Assert.True(Quests.missionPanels[0].claimButton.interactable);
        int coins = GeneralStats.coins.content;

        // Claiming pays 50 coins and shows them in the popup. A second press on the claimed quest
        // pays nothing.
        Play.Lines("QuestController.MissionButton 0");

        Assert.True(Quests.activeQuests[0].claimed.content);
        Assert.Equal(coins + 50, GeneralStats.coins.content);
        Assert.Equal("50 coins", Quests.coinsPopup.coinNumberText.text);
        Play.Lines("QuestController.MissionButton 0");
        Assert.Equal(coins + 50, GeneralStats.coins.content);
    }

    [Fact]
    public void TheChestOpensOnlyOnceAllThreeQuestsAreClaimedAndThenTheResetPanelShows()
    {
        Play.Start();
        ReachAll();
        // The chest stays shut while any quest is unclaimed, even when all are reached.
        Play.Lines("QuestController.ClaimChest");
        Assert.Equal(0, GeneralStats.claimedChests.content);

        ClaimAllAndTheChest();

        // The chest unlocks exactly one of the 40 costumes, and the reset panel, priced at 10,
        // replaces the quests panel. A second chest claim changes nothing.
        Assert.Equal(1, GeneralStats.claimedChests.content);
        Assert.True(GeneralStats.chestClaimed.content);
        Assert.Single(Enumerable.Range(0, 40), i => GeneralStats.skinsUnlocked.prefs[i].content);
        Assert.True(Quests.resetPanel.activeSelf);
        Assert.False(Quests.questsPanel.activeSelf);
        Assert.Equal("10", Quests.resetQuestsPrice.text);
        Play.Lines("QuestController.ClaimChest");
        Assert.Equal(1, GeneralStats.claimedChests.content);
    }

    [Fact]
    public void APaidResetRenewsTheQuestsForTenGemsMoreEachTimeAndTooFewOpenTheStore()
    {
        // Starting with 25 gems, the first reset costs 10 (leaving 15), moves the cycle to 1,
        // unclaims every quest and uses up the video reset.
        Play.Start(before: () => GeneralStats.hardCoins.SetValue(25, false));
        ClaimAllAndTheChest();

        Play.Lines("QuestController.HardCoinsResetQuestsButton");
        Assert.Equal(15, GeneralStats.hardCoins.content);
        Assert.Equal(1, GeneralStats.questsRestartCycle.content);
        Assert.All(Quests.activeQuests, q => Assert.False(q.claimed.content));
        Assert.False(Quests.resetPanel.activeSelf);
        Assert.False(GeneralStats.questsVideoRestartAvailable.content);

        ClaimAllAndTheChest();
        // The second reset costs 20, ten more than the first, and shows red because 15 gems fall
        // short. Pressing it opens the store and takes nothing.
        Assert.Equal("20", Quests.resetQuestsPrice.text);
        Assert.Equal(Color.red, Quests.resetQuestsPrice.color);
        Play.Lines("QuestController.HardCoinsResetQuestsButton");
        Assert.Equal(15, GeneralStats.hardCoins.content);
        Assert.True(GameControl.instance.store.gameObject.activeSelf);
    }

    [Fact]
    public void TheVideoResetRenewsTheQuestsOncePerWindowAndANewWindowRenewsThemAgain()
    {
        Play.Start();
        ClaimAllAndTheChest();
        Assert.True(Quests.videoResetButton.activeSelf);

        // The video reset plays a rewarded ad and renews the quests. After the next chest its
        // button is gone, which makes it once per window.
        Assert.Contains("[ads] rewarded ad", Play.Lines("QuestController.VideoResestQuestsButton"));
        Assert.All(Quests.activeQuests, q => Assert.False(q.claimed.content));
        ClaimAllAndTheChest();
        Assert.False(Quests.videoResetButton.activeSelf);

        // Moving the start time back 43200 ends the window. The cycle is set to 2 so its return to
        // 0 shows, and the wait lets the game notice.
        QuestController.startTime.SetValue(QuestController.startTime.content - 43200, false);
        GeneralStats.questsRestartCycle.SetValue(2, false);
        Play.Lines("wait 1.5");

        Assert.All(Quests.activeQuests, q => Assert.False(q.claimed.content));
        Assert.False(GeneralStats.chestClaimed.content);
        Assert.Equal(0, GeneralStats.questsRestartCycle.content);
        Assert.True(GeneralStats.questsVideoRestartAvailable.content);
        Assert.Contains("New quests in", Quests.resetText.text);
    }

    [Fact]
    public void ClaimingAReachedAchievementTierPaysGemsAndShowsTheNextTier()
    {
        Play.Start();
        QuestController.Achievement burgers = QuestController.achievements.Find(a => a.id == 1);
        burgers.progression.SetValue(50, false);
        Play.Lines("GameControl.Achievements", "wait 1");
        // Achievement 1 at 50 shows its first tier. Claiming pays one gem, records tier 1 and
        // shows the 500 tier.
        Assert.Contains("Serve 50 burgers", Quests.achievementPanels[0].description.text);

        Play.Lines("AchievementPanel#0.Claim");

        Assert.Equal(1, GeneralStats.hardCoins.content);
        Assert.Equal(1, burgers.claimedStatus.content);
        Assert.Contains("Serve 500 burgers", GameHost.Screen());
    }

    [Fact]
    public void AchievementTiersPayOneThreeFiveAndClaimableOnesSortFirst()
    {
        Play.Start();
        QuestController.Achievement orders = QuestController.achievements.Find(a => a.id == 28);
        // Achievement 28 at 10000 is claimable, so the refresh sorts it first, and the rest keep
        // ascending pos.
        orders.progression.SetValue(10000, false);
        Quests.RefreshAchievementsPanel(true);

        Assert.Same(orders, QuestController.achievements[0]);
        for (int i = 1; i < QuestController.achievements.Count - 1; i++)
        {
            Assert.True(QuestController.achievements[i].pos < QuestController.achievements[i + 1].pos);
        }
        // Its tiers pay 1, 3 and 5 gems in turn, and a fourth claim pays 0.
        Assert.Equal(new[] { 1, 3, 5, 0 }, new[] { Quests.DoAchievement(28), Quests.DoAchievement(28), Quests.DoAchievement(28), Quests.DoAchievement(28) });

        QuestController.Achievement burgers = QuestController.achievements.Find(a => a.id == 1);
        burgers.progression.SetValue(49, false);
        // Three burgers from 49 leave the burger count at 50. Achievement 26 mirrors the total
        // coins.
        Play.Round("burger 7", "burger 7", "burger 7");
        Assert.Equal(50, burgers.progression.content);
        Assert.Equal(GeneralStats.totalCoins.content, QuestController.achievements.Find(a => a.id == 26).progression.content);
    }
}
