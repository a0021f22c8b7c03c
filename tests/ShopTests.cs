/*
 * Checks the costume shop, the cook picker, the store and sharing by pressing cards and popup
 * buttons through the host. Cards are found by page and slot in Skins.menuPages. Page 0 holds
 * costumes 0 to 6, then eight per page: page 4 ends with 38 and page 5 holds 39 to 42.
 * OpenCostumePopup opens the popup on costume 40, and the popup tests step from there with Next
 * and Prev. Store purchases are declined unless StoreStandIn.ApproveNextPurchaseForTest approves
 * the next one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static SkinsController Skins { get { return SkinsController.instance; } }

    /// <summary>
    /// The costume popup, opened from the free partner-game costume 40 on the last page.
    /// </summary>
    static void OpenCostumePopup()
    {
        // Slot 1 of page 5 is costume 40.
        Play.Lines("GameControl.Skins", "wait 1", "ScreenSwipe.GoToScreen 5", "SkinPanel#1.Button");
        Assert.Equal(40, Skins.popup.GetActualSkin());
    }

    [Fact]
    public void BuyingACostumeWithCoinsEquipsItOnTheCurrentCook()
    {
        Play.Start(before: () => GeneralStats.coins.SetValue(1000, false));
        OpenCostumePopup();
        // From 40, Next passes 41 and 42 and wraps to 0.
        Play.Lines("SkinsPopupController.Next", "SkinsPopupController.Next", "SkinsPopupController.Next");
        Assert.Equal(0, Skins.popup.GetActualSkin());

        // Costume 0 costs 300 coins (1000 to 700). It is unlocked, stored in skinsEquipped slot 0
        // and worn by the current cook, its card turns white, and the popup closes.
        Play.Lines("SkinsPopupController.Button");

        Assert.Equal(700, GeneralStats.coins.content);
        Assert.True(GeneralStats.skinsUnlocked.prefs[0].content);
        Assert.Equal(0, GeneralStats.skinsEquipped.prefs[0].content);
        Assert.Equal(0, GameControl.instance.chef.skinID);
        Assert.False(Skins.popup.gameObject.activeSelf);
        Assert.Contains("cook Rosa wearing costume 0", GameHost.Screen());
        SkinPanel card = Skins.menuPages.SelectMany(p => p.panels).First(c => c.skinID == 0);
        Assert.Equal(Color.white, card.back.color);
        Assert.Equal(Color.white, card.front.color);
    }

    [Fact]
    public void AGemCostumeIsBoughtWhenTheGemsCoverItAndOtherwiseTheStoreOpens()
    {
        Play.Start(before: () => GeneralStats.hardCoins.SetValue(60, false));
        OpenCostumePopup();
        SkinPanel card39 = Skins.menuPages[5].panels[0];
        // 60 gems cover costume 39, so its card's price is white. Buying it takes 55 (60 to 5).
        Assert.Equal(Color.white, card39.price.color);
        Play.Lines("SkinsPopupController.Prev", "SkinsPopupController.Button");
        Assert.Equal(5, GeneralStats.hardCoins.content);
        Assert.True(GeneralStats.skinsUnlocked.prefs[39].content);

        // Reopened on 40, Prev skips the now-unlocked 39 and stops at 38, priced red with 5 gems.
        // Buying opens the store instead, and 38's card, the last on page 4, turns red too.
        Play.Lines("SkinPanel#1.Button", "SkinsPopupController.Prev");
        Assert.Equal(38, Skins.popup.GetActualSkin());
        Assert.Equal(Color.red, Skins.popup.priceText.color);
        Play.Lines("SkinsPopupController.Button");
        Assert.False(GeneralStats.skinsUnlocked.prefs[38].content);
        Assert.True(GameControl.instance.store.gameObject.activeSelf);
        Assert.Equal(Color.red, Skins.menuPages[4].panels[7].price.color);
    }

    [Fact]
    public void AnUnlockedCostumeCardEquipsItAndRemoveSkinTakesItOff()
    {
        Play.Start(before: () =>
        {
            GeneralStats.skinsUnlocked.prefs[3].SetValue(true, false);
            GeneralStats.newSkinsUnlocked.prefs[3].SetValue(true, false);
        });
        // The new-costume flag lights the skins badge before the panel opens.
        Assert.True(GameControl.instance.menuNotifications[0].enabled);
        // Pressing unlocked costume 3's card equips it, clears its new flag, ticks the card and
        // turns it white.
        Play.Lines("GameControl.Skins", "wait 1", "SkinPanel#3.Button");

        Assert.Equal(3, GeneralStats.skinsEquipped.prefs[0].content);
        Assert.Equal(3, GameControl.instance.chef.skinID);
        Assert.False(GeneralStats.newSkinsUnlocked.prefs[3].content);
        Assert.True(Skins.menuPages[0].panels[3].tick.enabled);
        Assert.Equal(Color.white, Skins.menuPages[0].panels[3].back.color);

        // RemoveSkin sets the equipped costume to -1 in the save and on the cook, and unticks the
        // card.
        Play.Lines("SkinsController.RemoveSkin");
        Assert.Equal(-1, GeneralStats.skinsEquipped.prefs[0].content);
        Assert.Equal(-1, GameControl.instance.chef.skinID);
        Assert.False(Skins.menuPages[0].panels[3].tick.enabled);
    }

    [Fact]
    public void TheCardsAreLaidOutAsTheEditModeLayoutPutsThemAndTheirPricesRedWhenShort()
    {
        Play.Start(before: () => GeneralStats.coins.SetValue(400, false));

        // Page 0's eighth slot is hidden behind nullPanel. Page 5 ends with 42 in slot 3 and hides
        // slot 4.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, Skins.menuPages[0].panels.Take(7).Select(p => p.skinID));
        Assert.False(Skins.menuPages[0].panels[7].gameObject.activeSelf);
        Assert.True(Skins.menuPages[0].nullPanel.activeSelf);
        Assert.Equal(7, Skins.menuPages[1].panels[0].skinID);
        Assert.Equal(8, Skins.menuPages[1].panels[1].skinID);
        Assert.Equal(15, Skins.menuPages[2].panels[0].skinID);
        Assert.Equal(42, Skins.menuPages[5].panels[3].skinID);
        Assert.False(Skins.menuPages[5].panels[4].gameObject.activeSelf);
        // With 400 coins, costume 1's price is white and costume 2's red. Costume 40 shows Free.
        Assert.Equal(Color.white, Skins.menuPages[0].panels[1].price.color);
        Assert.Equal(Color.red, Skins.menuPages[0].panels[2].price.color);
        Assert.Equal("Free", Skins.menuPages[5].panels[1].price.text);
    }

    [Fact]
    public void NextAndPrevWrapAroundAndSkipUnlockedCostumes()
    {
        // With 41 unlocked, Next from 40 skips it to 42, then wraps to 0, and Prev wraps back to
        // 42.
        Play.Start(before: () => GeneralStats.skinsUnlocked.prefs[41].SetValue(true, false));
        OpenCostumePopup();
        Play.Lines("SkinsPopupController.Next");
        Assert.Equal(42, Skins.popup.GetActualSkin());
        Play.Lines("SkinsPopupController.Next");
        Assert.Equal(0, Skins.popup.GetActualSkin());
        Play.Lines("SkinsPopupController.Prev");
        Assert.Equal(42, Skins.popup.GetActualSkin());
    }

    [Fact]
    public void TheRateUsCostumeIsGrantedWhenThePlayerComesBackFromRating()
    {
        Play.Start();
        // Slot 3 of page 5 is costume 42, which opens the rate-us popup. Rating prints a link but
        // grants nothing yet.
        Play.Lines("GameControl.Skins", "wait 1", "ScreenSwipe.GoToScreen 5", "SkinPanel#3.Button");
        Assert.True(Skins.rateUsPopup.gameObject.activeSelf);
        Assert.Contains("[url]", Play.Lines("RateUsPoupup.Rate"));
        Assert.False(GeneralStats.skinsUnlocked.prefs[42].content);

        // The grant comes when focus returns: the rate flag is set, 42 is unlocked and worn, and
        // the popup closes.
        Play.Lines("focus off", "focus on");

        Assert.True(GeneralStats.wasRateMade.content);
        Assert.True(GeneralStats.skinsUnlocked.prefs[42].content);
        Assert.Equal(42, GameControl.instance.chef.skinID);
        Assert.False(Skins.rateUsPopup.gameObject.activeSelf);
    }

    [Fact]
    public void APartnerGameCostumeIsGrantedByTheUnlockCheckOnceItsInstallIsKnown()
    {
        Play.Start();
        // Slot 2 of page 5 is costume 41, and its popup button prints a link. With the install
        // flag set afterward, the focus cycle grants and equips 41 but not 40.
        Assert.Contains("[url]", Play.Lines("GameControl.Skins", "wait 1", "ScreenSwipe.GoToScreen 5", "SkinPanel#2.Button", "SkinsPopupController.Button"));
        GeneralStats.wasHopInstalled.SetValue(true, false);

        Play.Lines("focus off", "focus on");

        Assert.True(GeneralStats.skinsUnlocked.prefs[41].content);
        Assert.Equal(41, GameControl.instance.chef.skinID);
        Assert.False(GeneralStats.skinsUnlocked.prefs[40].content);
    }

    [Fact]
    public void SelectingAnUnlockedCookEquipsItAndALockedOneShowsItsProgress()
    {
        // With 20 progress, cook 2 is unlocked. Clicking it equips it and makes it both the menu's
        // selected cook and the game's cook, and cook 0's select button shows.
        Play.Start(before: () => GeneralStats.chefs[2].AddProgress(20));
        Play.Lines("GameControl.Chefs", "wait 1", "ChefsUI#2.Click");

        Assert.Equal(2, GeneralStats.chefsEquipped.prefs[0].content);
        Assert.Equal(GameControl.instance.chef, MainMenuController.instance.ActualSelectedChef());
        Assert.Equal("Cook2", GameControl.instance.chef.name);
        Assert.True(ChefsUI.instances[2].selectedIcon.enabled);
        Assert.True(ChefsUI.instances[0].selectButton.activeSelf);

        // Locked cook 3 opens its popup with progress 0/30 and leaves cook 2 equipped.
        Play.Lines("ChefsUI#3.Click");
        Assert.True(GameControl.instance.chefPopup.popup.activeSelf);
        Assert.Equal("0/30", GameControl.instance.chefPopup.progress.text);
        Assert.Equal(2, GeneralStats.chefsEquipped.prefs[0].content);
    }

    [Fact]
    public void TheStoreShowsThePacksAndADeclinedPurchaseGrantsNothing()
    {
        Play.Start();
        Play.Lines("GameControl.Store");
        // Pack 1 holds 60 gems at a dollar price.
        Assert.Equal("60", GameControl.instance.store.hardCoinsQty[1].text);
        Assert.StartsWith("$", GameControl.instance.store.hardCoinsPrice[1].text);

        // Without approval, each purchase prints ": declined" and grants no gems, coins,
        // restaurant or ad removal.
        string output = Play.Lines("Purchases.BuyHardCoins 1", "Purchases.BuySoftCoins 0", "Purchases.Buy kawaiikitchen.scenariopack");

        Assert.Equal(3, output.Split(": declined").Length - 1);
        Assert.Equal(0, GeneralStats.hardCoins.content);
        Assert.Equal(0, GeneralStats.coins.content);
        Assert.False(GeneralStats.unlockedRestaurants.prefs[1].content);
        Assert.False(Hedron.Publi.noadsPref.content);
    }

    [Fact]
    public void AnApprovedPurchaseGrantsThePackAsProcessMoneySays()
    {
        Play.Start();
        Play.Lines("GameControl.Store");

        // Approved, the 60-gem pack adds to both gem counts and turns on the no-ads setting.
        StoreStandIn.ApproveNextPurchaseForTest();
        Assert.Contains("approved", Play.Lines("Purchases.BuyHardCoins 1"));
        Assert.Equal(60, GeneralStats.hardCoins.content);
        Assert.Equal(60, GeneralStats.totalHardCoins.content);
        Assert.True(Hedron.Publi.noadsPref.content);

        StoreStandIn.ApproveNextPurchaseForTest();
        // The scenario pack unlocks restaurants 0 to 4 but not 5 and advances tutorial quests 52
        // to 55. Restoring then reports one purchase.
        Play.Lines("Purchases.Buy kawaiikitchen.scenariopack");
        Assert.All(Enumerable.Range(0, 5), r => Assert.True(GeneralStats.unlockedRestaurants.prefs[r].content));
        Assert.False(GeneralStats.unlockedRestaurants.prefs[5].content);
        Assert.All(new[] { 52, 53, 54, 55 }, id => Assert.Equal(1, QuestController.instance.GetTutorialQuestWithID(id).progress.content));
        Assert.Contains("[store] restore: 1", Play.Lines("Purchases.RestorePurchases"));
    }

    [Fact]
    public void SharingAfterUnlockingARestaurantPaysTheDailyGemOnce()
    {
        // 10 gems unlock restaurant 1 (10 to 0), after which the share button shows.
        Play.Start(before: () => GeneralStats.hardCoins.SetValue(10, false));
        Play.Lines("GameControl.NextScenario", "GameControl.PlayButton");
        Assert.True(MainMenuController.instance.shareButton.activeSelf);

        // Sharing pays one gem, sets the daily flag and hides the button. A second share pays
        // nothing.
        Assert.Contains("[share]", Play.Lines("GameControl.Share"));
        Assert.Equal(1, GeneralStats.hardCoins.content);
        Assert.True(GeneralStats.dailyShareGemClaimed.content);
        Assert.False(MainMenuController.instance.shareButton.activeSelf);

        Play.Lines("GameControl.Share");
        Assert.Equal(1, GeneralStats.hardCoins.content);
    }
}
