/*
 * Drives the main menu through the host's typed lines and checks the result on the game's
 * singletons and the host's screen text. The tests cover restaurant switching and unlocking, the
 * menu badges, the panel strip, the back key, options, pausing, upgrades and the weighted number
 * draw. Every test but one begins with Play.Start, which clears saved state, so its state comes
 * only from its own before action. The exit test instead runs Program.Main on redirected console
 * streams.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Returns GameControl.instance on every access, so it follows the scene that each Play.Start
    /// builds.
    /// </summary>
    static GameControl Game { get { return GameControl.instance; } }

    [Fact]
    public void SwitchingRestaurantWrapsThroughTheTenWithEachOnesCookLockAndLevelBar()
    {
        // The game starts in restaurant 0 with the level bar shown. PrevScenario from index 0
        // wraps to index 9, and the wait lets the curtain settle before its state is read.
        Play.Start();
        Assert.Equal(1f, Game.xpBar.alpha);
        Play.Lines("GameControl.PrevScenario", "wait 1");

        Assert.Equal(9, GeneralStats.actualScenario.content);
        Assert.Equal(9, Game.actualScenario.index);
        Assert.Equal(9, Game.chef.index);
        Assert.Equal("Cook36", Game.chef.name);
        // Restaurant 9 is locked: its cook shows the lock, the veil sits at y 0, the level bar
        // hides and the button offers an unlock priced 90.
        Assert.True(Game.chef.lockRenderer.enabled);
        Assert.Equal(0f, Game.lockedPanelVeils[0].anchoredPosition.y);
        Assert.False(Game.lvlBarObject.activeSelf);
        Assert.Contains("restaurant curtain: closed", GameHost.Screen());
        Assert.Equal("Unlock", MainMenuController.instance.playText.text);
        Assert.Equal("90", MainMenuController.instance.priceText.text);

        List<int> seen = new List<int>();
        // From 9, the first NextScenario wraps to 0, so ten presses visit each index once and end
        // back on 9.
        for (int i = 0; i < 10; i++)
        {
            Play.Lines("GameControl.NextScenario");
            seen.Add(Game.chef.index);
        }
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, seen);
        // One more press lands on restaurant 0, whose veil drops to -30 and whose level bar
        // returns.
        Play.Lines("GameControl.NextScenario", "wait 1");
        Assert.Equal(0, Game.actualScenario.index);
        Assert.True(Game.lvlBarObject.activeSelf);
        Assert.Equal(-30f, Game.lockedPanelVeils[0].anchoredPosition.y);
        Assert.Contains("restaurant curtain: open", GameHost.Screen());
    }

    [Fact]
    public void PlayOnALockedRestaurantUnlocksItForItsGemsOrOpensTheStoreWhenShort()
    {
        // With 25 gems, two presses reach restaurant 2. PlayButton there unlocks it for 20 gems
        // (25 to 5), marks it as the new scenario, fires confetti and counts one toward
        // achievement 25.
        Play.Start(before: () => GeneralStats.hardCoins.SetValue(25, false));
        Play.Lines("GameControl.NextScenario", "GameControl.NextScenario", "GameControl.PlayButton");

        Assert.True(GeneralStats.unlockedRestaurants.prefs[2].content);
        Assert.Equal(5, GeneralStats.hardCoins.content);
        Assert.Equal(2, MainMenuController.newScenario);
        Assert.True(ConfetiController.instance.confeti.isPlaying);
        Assert.False(Game.chef.lockRenderer.enabled);
        Assert.Equal("Play", MainMenuController.instance.playText.text);
        Assert.Equal(1, QuestController.achievements.Find(a => a.id == 25).progression.content);
        Play.Lines("wait 0.2");
        Assert.Contains("restaurant curtain: opening", GameHost.Screen());

        // The 5 gems left don't buy restaurant 3, so it stays locked, no gems are taken and the
        // store opens.
        Play.Lines("GameControl.NextScenario", "GameControl.PlayButton");
        Assert.False(GeneralStats.unlockedRestaurants.prefs[3].content);
        Assert.Equal(5, GeneralStats.hardCoins.content);
        Assert.True(Game.store.gameObject.activeSelf);

        // Once the store is closed, PlayButton on the now-unlocked restaurant 2 starts a round
        // with its cook.
        Play.Lines("StoreController.Close", "GameControl.PrevScenario", "wait 1", "GameControl.PlayButton");
        Assert.Equal(GameControl.GameStatus.playing, Game.status);
        Assert.Equal(2, Game.chef.index);
    }

    [Fact]
    public void TheMenuBadgesLightAsTheirRulesSayExceptOnTheirOwnPanel()
    {
        // Each setting should light one badge: a new costume, a new cook, 500 coins for an upgrade
        // and 50 toward achievement 2. Quest 1 is then filled to its quantity.
        Play.Start(before: () =>
        {
            GeneralStats.newSkinsUnlocked.prefs[5].SetValue(true, false);
            GeneralStats.chefs[1].SetNew(true);
            GeneralStats.coins.SetValue(500, false);
            QuestController.achievements.Find(a => a.id == 2).progression.SetValue(50, false);
        });
        QuestController.instance.activeQuests[1].progress.SetValue(QuestController.instance.activeQuests[1].qty, false);
        Play.Lines("GameControl.Chefs");

        // On the cooks panel only badge 1 is dark, and that panel's button takes the selected
        // background.
        Assert.Equal(new[] { true, false, true, true, true }, Game.menuNotifications.Select(n => n.enabled));
        Assert.Equal(Game.menuButtonBackgroundSelected, Game.menuButtonsBackground[1].sprite);

        Play.Lines("GameControl.Upgrades", "GameControl.Quests");
        // Leaving the cooks panel relights badge 1. The quests badge goes dark on its own panel,
        // and the upgrades badge stays dark once the upgrades panel has been visited.
        Assert.Equal(new[] { true, true, false, false, true }, Game.menuNotifications.Select(n => n.enabled));

        // A claimed quest keeps the quests badge dark even off its panel, while the skins panel
        // darkens badge 0.
        QuestController.instance.activeQuests[1].claimed.SetValue(true, false);
        Play.Lines("GameControl.Skins");
        Assert.Equal(new[] { false, true, false, false, true }, Game.menuNotifications.Select(n => n.enabled));
    }

    [Fact]
    public void ThePanelsSlideTheStripToTheirPlace()
    {
        Play.Start();
        // The container's x steps down by 10 from 20 to -20, and activePanel runs from -2 to 2,
        // with Quests in the middle at 0.
        string[] panels = { "GameControl.Skins", "GameControl.Chefs", "GameControl.Quests", "GameControl.Upgrades", "GameControl.Achievements" };
        float[] strip = { 20, 10, 0, -10, -20 };
        for (int i = 0; i < panels.Length; i++)
        {
            Play.Lines(panels[i], "wait 0.5");
            Assert.Equal(strip[i], Game.panelsContainer.anchoredPosition.x, 3);
            Assert.Equal(i - 2, GameControl.activePanel);
        }
        Assert.Contains("[AchievementsPanel]", GameHost.Screen());
    }

    [Fact]
    public void BackOpensTheExitPopupAndAgainClosesItOptionsAndLeaderboard()
    {
        Play.Start();
        // The first back key opens the exit popup and the second closes it.
        Play.Lines("key Escape");
        Assert.Contains("[ExitPopup]", GameHost.Screen());
        Play.Lines("key Escape");
        Assert.DoesNotContain("[ExitPopup]", GameHost.Screen());

        Play.Lines("GameControl.OptionsMenu");
        Assert.Contains("Music: on", GameHost.Screen());
        Assert.Contains("Game services: not signed in", GameHost.Screen());
        // Play.Lines returns what the host printed, so the leaderboard message can be checked
        // directly. With nobody signed in, it shows no player.
        Assert.Contains("[leaderboard] show: nobody signed in", Play.Lines("OptionsPanel.Close", "GameControl.Leaderboard"));
    }

    [Fact]
    public void TheOptionsButtonsTurnTheMusicOffAndSignInToTheGameServices()
    {
        Play.Start();
        // Music turns the music off and mutes its volume, and GameServices signs in, so the
        // leaderboard then shows for the player.
        Play.Lines("GameControl.OptionsMenu", "OptionsPanel.Music", "OptionsPanel.GameServices");

        Assert.False(Options.music.content);
        Assert.Equal(0, MelvovexAudio.musicVolume);
        Assert.True(Options.connected.content);
        Assert.Contains("Music: off", GameHost.Screen());
        Assert.Contains("Game services: signed in", GameHost.Screen());
        Assert.Contains("[leaderboard] show for player", Play.Lines("OptionsPanel.Close", "GameControl.Leaderboard"));
    }

    [Fact]
    public void TheExitPopupsYesQuitsAndTheHostReadsNoMoreLines()
    {
        // Runs the real entry point on a temporary save file, with console input and output
        // swapped for string streams.
        string save = Path.Combine(Path.GetTempPath(), "game-save-" + System.Guid.NewGuid() + ".json");
        GameHost.Start(save, 1);
        // Saved before Main runs, so the game it loads starts as a returning player, the same
        // state Play.Start sets.
        GeneralStats.ordersCompleted.SetValue(1, false);
        PlayerPrefs.Save();
        TextReader input = System.Console.In;
        StringWriter output = new StringWriter();
        TextWriter console = System.Console.Out;
        // "wait 8" matches the loading wait in Play.Start. The last line comes after the quit and
        // must never be read.
        System.Console.SetIn(new StringReader("wait 8\nkey Escape\nExitPopup.Yes\nGameControl.OptionsMenu\n"));
        System.Console.SetOut(output);
        try
        {
            Program.Main(new[] { save, "--seed", "1" });
        }
        finally
        {
            // Restores the console streams and deletes the save even if Main throws, so later
            // tests print normally.
            System.Console.SetIn(input);
            System.Console.SetOut(console);
            File.Delete(save);
        }
        // Carriage returns are stripped so the echo and the quit message match under any newline
        // style.
        Assert.Contains("> ExitPopup.Yes\n[app] the game quit", output.ToString().Replace("\r", ""));
        Assert.DoesNotContain("OptionsMenu", output.ToString());
    }

    [Fact]
    public void PauseShowsTheLinesTheGameLoggedAndFreezesTime()
    {
        Play.Start();
        // Pause opens the log, which begins with the app version, and sets the time scale to 0. A
        // second Pause restores both.
        Play.Lines("GameControl.Pause");

        Assert.True(Game.logGO.activeSelf);
        Assert.StartsWith(Application.version + " | ", Game.logText.text);
        Assert.Equal(0f, Time.timeScale);
        Play.Lines("GameControl.Pause");
        Assert.False(Game.logGO.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void BuyingAnUpgradePaysItsPriceAndRaisesItsLevelOrOpensTheStoreWhenShort()
    {
        // The tips upgrade's first level costs 400 (500 to 100). The next price, 1200, shows red
        // because 100 coins can't cover it.
        Play.Start(before: () => GeneralStats.coins.SetValue(500, false));
        Play.Lines("GameControl.Upgrades", "wait 0.5", "UpgradesPanelController.Buy 1");

        Assert.Equal(100, GeneralStats.coins.content);
        Assert.Equal(1, GeneralStats.tipsUpgradeLvl.content);
        Assert.Contains("Level 2", UpgradesPanelController.instance.levelTexts[1].text);
        Assert.Equal("1200", UpgradesPanelController.instance.priceTexts[1].text);
        Assert.Equal(Color.red, UpgradesPanelController.instance.priceTexts[1].color);

        // When short of coins, Buy changes nothing and opens the store.
        Play.Lines("UpgradesPanelController.Buy 1");
        Assert.Equal(100, GeneralStats.coins.content);
        Assert.Equal(1, GeneralStats.tipsUpgradeLvl.content);
        Assert.True(Game.store.gameObject.activeSelf);

        // A time upgrade already at its last priced level: Buy 0 takes nothing and, unlike being
        // short, leaves the store closed.
        GeneralStats.timeUpgradeLvl.SetValue(GeneralStats.timeUpgradesPrice.Length - 1, false);
        Play.Lines("StoreController.Close", "UpgradesPanelController.Buy 0");
        Assert.Equal(100, GeneralStats.coins.content);
        Assert.False(Game.store.gameObject.activeSelf);
    }

    [Fact]
    public void GiveMeANumberFollowsItsWeightsAndExclusions()
    {
        Play.Start();
        HashSet<int> drawn = new HashSet<int>();
        for (int i = 0; i < 200; i++)
        {
            // Draws run from 3 to 6 inclusive. Excluding 4 leaves 3, 5 and 6, and 200 draws give
            // all three a chance to appear.
            drawn.Add(GameControl.GiveMeANumber(3, 6, new HashSet<int> { 4 }));
            // Weights 0, 1, 0, 0 cover 3 through 6, so only 4 can be drawn. Excluding 6 changes
            // nothing.
            Assert.Equal(4, GameControl.GiveMeANumber(3, 6, new HashSet<int> { 6 }, new[] { 0f, 1f, 0f, 0f }));
        }
        Assert.Equal(new HashSet<int> { 3, 5, 6 }, drawn);
        // When every value is excluded, or there are two weights for the three values 0 to 2, the
        // draw returns int.MinValue.
        Assert.Equal(int.MinValue, GameControl.GiveMeANumber(0, 1, new HashSet<int> { 0, 1 }));
        Assert.Equal(int.MinValue, GameControl.GiveMeANumber(0, 2, new HashSet<int>(), new[] { 1f, 1f }));
    }
}
