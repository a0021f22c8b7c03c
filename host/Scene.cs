/*
 * Builds the loading scene and the game scene in code: it creates each GameObject, attaches the
 * game's components and fills their public fields, then leaves the rest to the scripts.
 * LoadLoadingScene returns the curtain that GameHost.Start launches, and that curtain's middle
 * action calls LoadGameScene to fill GameControl and the controllers it points to. BuildMainHUD
 * has to run before BuildPopups, since the quests and achievements built there attach to panels
 * the HUD made. Object names also drive the host: names ending in Button, Bar, Notification, Popup
 * or Panel, or holding a colon, decide what Screen prints, and IsStrip decides what OnScreen
 * skips.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes as Unity's editor saved them: every object the scripts' public fields name, with those
/// fields filled as the inspector would, the plain data the inspector holds (skin tables, prefabs)
/// and blank sprites for the art. No game logic: the scripts do everything once loaded.
/// Layout: the screen spans x -6..6 and y -12..12; objects parked at (20, 20) are off screen; the
/// menu's panel strip holds its panels 10 apart, so only the one slid to x 0 is on screen.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Half sizes of the visible area; OnScreen treats a world coordinate at or beyond these as off
    /// screen, so an object at x 6 is already hidden.
    /// </summary>
    public const float ScreenHalfWidth = 6f;
    public const float ScreenHalfHeight = 12f;
    /// <summary>
    /// Six pages of eight cards give 48 slots for 43 skins; BuildSkinsPanel hides every card that
    /// the layout leaves at skinID -1.
    /// </summary>
    const int SkinCount = 43;
    const int SkinPages = 6;

    /// <summary>
    /// The loading scene: the curtain the loader launches.
    /// </summary>
    public static Curtain LoadLoadingScene()
    {
        EngineLoop.BeginLoad();
        Comp<Camera>("Main Camera", null).orthographicSize = 5;
        Canvas canvas = Comp<Canvas>("LoadingCanvas", null);
        Curtain curtain = Comp<Curtain>("LoadingCurtain", null);
        // Both curtain moves ease in and out from 0 to 1, and each takes one second.
        curtain.startCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        curtain.endCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        curtain.startAnimTime = 1f;
        curtain.endAnimTime = 1f;
        curtain.loadingCanvas = canvas;
        curtain.tex = Txt("LoadingText", canvas.transform, "Loading...");
        curtain.spriteRenderers = new[] { Comp<SpriteRenderer>("CurtainCloth", curtain.transform) };
        EngineLoop.EndLoad();
        return curtain;
    }

    /// <summary>
    /// The game scene, loaded behind the curtain.
    /// </summary>
    public static void LoadGameScene()
    {
        EngineLoop.BeginLoad();
        GameControl gc = Comp<GameControl>("GameControl", null);
        // The EventSystem starts inactive, so GameHost.Click drops every touch until a game script
        // activates it.
        gc.eventSystem = Obj("EventSystem", null);
        gc.eventSystem.SetActive(false);
        // Forty cook prefabs; CookPrefab files cook i under restaurant i / 4, so cooks 0 to 3 go
        // to restaurant 0 and 36 to 39 to restaurant 9.
        gc.characterPrefs = Enumerable.Range(0, 40).Select(CookPrefab).ToArray();
        gc.scenarios = Enumerable.Range(0, GeneralStats.Restaurants).Select(RestaurantPrefab).ToArray();
        gc.exitPopup = ExitPopupPrefab();
        gc.exitPopupContainer = Obj("ExitPopupContainer", null).transform;
        gc.harcodeMaskMaterial = new Material();
        // The top and bottom lines sit at y 3 and -3, and the order text anchor at y 4.
        gc.topLine = Obj("TopLine", null, 0, 3).transform;
        gc.bottomLine = Obj("BottomLine", null, 0, -3).transform;
        gc.interfaceOrderPosition = Obj("OrderTextAnchor", null, 0, 4).transform;
        gc.interfaceOrderObject = Obj("OrderText", null).transform;
        gc.shareIconIOS = new Sprite("share icon");

        // The main coin and gem counters sit at y 11, just inside the top edge at 12.
        gc.coinsController = Counters("Coins", null, 0, 11);
        CoinsPool pool = Comp<CoinsPool>("CoinsPool", null);
        pool.coinTypeSprites = new[] { new Sprite("coin"), new Sprite("gem") };
        pool.coinScale = 0.3f;
        pool.randomOriginRadius = 0.5f;
        pool.speed = 2f;
        pool.speedChange = AnimationCurve.Linear(0, 0, 1, 1);
        // The sideways deviation rises to 0.5 at mid-flight and is 0 at both ends.
        pool.orthogonalDeviation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.5f), new Keyframe(1, 0));

        // Order matters: BuildPopups reads gc.questsPanel and gc.achievementsScroller, which are
        // set by BuildMainHUD.
        BuildMainHUD(gc);
        BuildRound(gc);
        BuildPopups(gc);

        Comp<ConfetiController>("Confetti", null).confeti = Comp<ParticleSystem>("ConfettiParticles", null);
        AnimationsController anims = Comp<AnimationsController>("Animations", null);
        // angryHands peaks at 1 halfway through and is 0 at both ends.
        anims.angryHands = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        Comp<AlternateShare>("Share", null);
        Veil veil = Comp<Veil>("Veil", null);
        // The veil's blocker starts inactive.
        veil.veil = Obj("VeilBlocker", veil.transform);
        veil.veil.SetActive(false);
        Comp<Purchases>("Purchases", null);
        EngineLoop.EndLoad();
    }

    static void BuildMainHUD(GameControl gc)
    {
        // The main HUD sits at the origin, so the menu and whichever panel stands at x 0 are on
        // screen at start.
        gc.mainHUD = RectObj("MainHUD", null, 0, 0);
        Transform hud = gc.mainHUD;

        MainMenuController menu = Comp<MainMenuController>("MainMenu", hud);
        menu.chefContainer = Obj("CookSpot", menu.transform, 0, 2).transform;
        GameObject play = Obj("PlayButton", menu.transform, 0, -1);
        menu.playText = Txt("PlayText", play.transform);
        menu.priceText = Txt("UnlockPrice", play.transform);
        menu.priceCurrency = Obj("UnlockGemIcon", play.transform);
        menu.shareButton = Obj("ShareButton", menu.transform, 3, -1);
        menu.shareGem = Obj("ShareGem", menu.shareButton.transform);
        // The scenario arrows sit at x -5 and 5, inside the ±6 edge.
        menu.scenarioArrows = new[] { Obj("PrevScenarioButton", menu.transform, -5, 2), Obj("NextScenarioButton", menu.transform, 5, 2) };
        menu.bottomPanel = RectObj("BottomPanel", hud, 0, 0);

        gc.lvlBarObject = Obj("LevelBar", hud, 0, 9);
        gc.xpBar = gc.lvlBarObject.AddComponent<CanvasGroup>();
        // With alpha 0, Describe reports the xp bar as hidden until a script raises it.
        gc.xpBar.alpha = 0;
        gc.lvl = Txt("Level", gc.lvlBarObject.transform);
        gc.lvlBar = Img("XPBar", gc.lvlBarObject.transform);
        gc.xpBarInitPos = RectObj("XPBarHidden", hud, 0, 10);
        gc.xpBarEndPos = RectObj("XPBarShown", hud, 0, 9);
        gc.record = Txt("Record", hud, "", 0, 8);
        gc.storeButton = Obj("StoreButton", hud, 5, 10);
        gc.storeNotification = Img("StoreNotification", gc.storeButton.transform);
        gc.firstTimePlayButton = Obj("FirstTimePlayButton", hud, 0, -2);
        // The first-time play button starts inactive, so neither touches nor the printout reach
        // it.
        gc.firstTimePlayButton.SetActive(false);

        // The row sits at y -10 in the bottom panel; its five buttons run x -4, -2, 0, 2, 4 in the
        // order of names, and each one's background, icon and notification images share that
        // index.
        GameObject buttons = Obj("MenuButtons", menu.bottomPanel, 0, -10);
        string[] names = { "Skins", "Chefs", "Quests", "Upgrades", "Achievements" };
        gc.menuNotifications = new Image[5];
        gc.menuButtonsBackground = new Image[5];
        gc.menuButtonsIcons = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            Transform b = Obj(names[i] + "Button", buttons.transform, -4 + 2 * i, 0).transform;
            gc.menuButtonsBackground[i] = b.gameObject.AddComponent<Image>();
            gc.menuButtonsIcons[i] = Img(names[i] + "Icon", b);
            gc.menuNotifications[i] = Img(names[i] + "Notification", b);
        }
        gc.menuButtonBackgroundNormal = new Sprite("menu button");
        gc.menuButtonBackgroundSelected = new Sprite("menu button selected");
        gc.menuButtonsIconColorNormal = Color.gray;
        gc.menuButtonsIconColorSelected = Color.white;
        gc.firstTimeDisable = new[] { buttons, gc.storeButton };

        // Panels is a strip, with its children 10 apart: Skins at x -20, Chefs -10, Quests 0,
        // Upgrades 10 and Achievements 20, matching PanelName's -2 to 2. With the strip at x 0,
        // only Quests lies within ±6.
        gc.panelsContainer = RectObj("Panels", menu.bottomPanel, 0, 0);
        Transform panels = gc.panelsContainer;
        // The skins panel is stored in upgradesPanel and, as a RectTransform, in skinsPanelRect,
        // while the panel named UpgradesPanel goes to newUpgradesPanel.
        gc.upgradesPanel = BuildSkinsPanel(panels);
        gc.chefsPanel = BuildChefsPanel(gc, panels);
        gc.questsPanelRect = RectObj("QuestsPanel", panels, 0, 0);
        gc.questsPanel = gc.questsPanelRect.gameObject;
        gc.newUpgradesPanel = BuildUpgradesPanel(panels);
        gc.achievementsPanelRect = RectObj("AchievementsPanel", panels, 20, 0);
        gc.achievementsPanel = gc.achievementsPanelRect.gameObject;
        gc.achievementsScrollRect = gc.achievementsPanel.AddComponent<ScrollRect>();
        gc.achievementsScroller = Obj("Scroller", gc.achievementsPanel.transform).transform;
        gc.skinsPanelRect = (RectTransform)gc.upgradesPanel.transform;
        // Chefs, quests and achievements each get a locked veil; skins and upgrades get none.
        gc.lockedPanelVeils = new[] { gc.chefsPanel.transform, gc.questsPanel.transform, gc.achievementsPanel.transform }
            .Select(p => LockedVeil(p)).ToArray();

        IngameCurtainController curtain = Comp<IngameCurtainController>("RestaurantCurtain", null);
        curtain.curtain = Obj("Drape", curtain.transform).transform;
        curtain.closedPosition = Vector3.zero;
        // The drape is closed at local (0, 0) and open at (0, 8); Describe calls any other spot
        // 'opening'.
        curtain.openPosition = new Vector3(0, 8, 0);
        gc.curtain = curtain;
    }

    static RectTransform LockedVeil(Transform panel)
    {
        // At local y -30 the veil lies past the bottom edge, so it is neither printed nor
        // touchable until a script moves it.
        RectTransform veil = RectObj("LockedVeil", panel, 0, -30);
        veil.sizeDelta = new Vector2(12, 30);
        Txt("LockedText", veil, "Unlock this restaurant to use it");
        return veil;
    }

    /// <summary>
    /// The costume shop: the skin tables (ids 0..42: 0..29 sold for coins, 30..39 for gems, 40 and
    /// 41 the free partner-game costumes, 42 the free rate-us costume) and six pages of eight cards,
    /// laid out by SkinsController's own edit-mode layout as the editor did.
    /// </summary>
    static GameObject BuildSkinsPanel(Transform panels)
    {
        RectTransform panel = RectObj("SkinsPanel", panels, -20, 0);
        SkinsController skins = panel.gameObject.AddComponent<SkinsController>();
        skins.skinsIndex = Enumerable.Range(0, SkinCount).ToArray();
        skins.skinsBodies = Sprites("costume body", SkinCount);
        skins.skinsBack = Sprites("costume back", SkinCount);
        skins.skinsFront = Sprites("costume front", SkinCount);
        skins.skinsArms = Sprites("costume arms", SkinCount);
        // Every fifth id from 4 on (4, 9, 14 and so on up to 39) is marked kigurumi.
        skins.isKigurumi = Enumerable.Range(0, SkinCount).Select(i => i % 5 == 4).ToArray();
        // Prices by id: 0 to 29 cost 300 + 100 i coins (id 0 costs 300, id 29 costs 3200), 30 to
        // 39 cost 10 + 5 (i - 30) gems (id 30 costs 10, id 39 costs 55), and 40 to 42 get -1.
        skins.skinsPrices = Enumerable.Range(0, SkinCount).Select(i => i < 30 ? 300 + 100 * i : i < 40 ? 10 + 5 * (i - 30) : -1).ToArray();
        // Only ids below 30 are priced in soft currency.
        skins.priceIsSoft = Enumerable.Range(0, SkinCount).Select(i => i < 30).ToArray();
        skins.skinPosition = Enumerable.Range(0, SkinCount).ToArray();

        ScreenSwipe swipe = Comp<ScreenSwipe>("PagesView", panel);
        // PagesStrip is the second strip: its pages stand at x 0, 10 and so on to 50, so only the
        // page the strip brings within ±6 is on screen.
        swipe.container = RectObj("PagesStrip", swipe.transform, 0, 0);
        skins.pagesController = swipe;
        skins.menuPages = new SkinMenuPage[SkinPages];
        swipe.pages = new RectTransform[SkinPages];
        for (int p = 0; p < SkinPages; p++)
        {
            swipe.pages[p] = RectObj("Page" + p, swipe.container, 10 * p, 0);
            SkinMenuPage page = swipe.pages[p].gameObject.AddComponent<SkinMenuPage>();
            // The no-costume card sits at (3, 3), in slot 3's place, and starts inactive.
            page.nullPanel = Obj("NoCostumeCard", page.transform, 3, 3);
            page.nullPanel.SetActive(false);
            page.panels = Enumerable.Range(0, 8).Select(j => SkinCard(page.transform, j)).ToArray();
            skins.menuPages[p] = page;
        }
        skins.popup = SkinsPopup();
        skins.rateUsPopup = Comp<RateUsPoupup>("RateUsPopup", null);
        skins.rateUsPopup.description = Txt("Description", skins.rateUsPopup.transform);
        Obj("CloseButton", skins.rateUsPopup.transform);
        Obj("RateButton", skins.rateUsPopup.transform);
        skins.rateUsPopup.gameObject.SetActive(false);

        skins.refreshPanels = true;
        // The edit-mode update runs once, after refreshPanels is set, so the cards' skinIDs are in
        // place when the loop below reads them.
        EngineLoop.EditModeUpdate(skins);
        // Cards still at the -1 that SkinCard gave them received no skin, so they are deactivated.
        foreach (SkinPanel card in skins.menuPages.SelectMany(p => p.panels).Where(c => c.skinID < 0))
        {
            card.gameObject.SetActive(false);
        }
        return panel.gameObject;
    }

    static SkinPanel SkinCard(Transform page, int slot)
    {
        // Two rows of four: slot % 4 gives x -3, -1, 1 or 3, and slot / 4 gives y 3 or -1, so slot
        // 5 lands at (-1, -1).
        SkinPanel card = Comp<SkinPanel>("Card" + slot, page, -3 + 2 * (slot % 4), 3 - 4 * (slot / 4));
        card.skinID = -1;
        card.body = Comp<SpriteRenderer>("Body", card.transform);
        card.back = Comp<SpriteRenderer>("Back", card.transform);
        card.front = Comp<SpriteRenderer>("Front", card.transform);
        card.hands = new[] { Comp<SpriteRenderer>("HandL", card.transform), Comp<SpriteRenderer>("HandR", card.transform) };
        card.skinLockedColor = Color.black;
        card.maniqui = Comp<SpriteRenderer>("Mannequin", card.transform);
        card.maniquiNormalColor = Color.white;
        card.maniquiLockedColor = Color.gray;
        card.background = card.gameObject.AddComponent<Image>();
        card.normalBackground = new Sprite("card");
        card.lockedBackground = new Sprite("card locked");
        // Names with a colon, such as 'Equipped:' and 'Locked:', are badges that print as
        // 'Equipped: on' while their image is enabled.
        card.tick = Img("Equipped:", card.transform);
        card.greenEdge = Img("GreenEdge", card.transform);
        card.buttonCanvas = Obj("ButtonCanvas", card.transform);
        card.buttonBackground = Img("PriceTag", card.buttonCanvas.transform);
        card.buttonBackgroundMoney = new Sprite("price button");
        card.buttonBackgroundFree = new Sprite("free button");
        card.buttonLayout = card.buttonBackground.gameObject.AddComponent<HorizontalLayoutGroup>();
        card.price = Txt("Price", card.buttonBackground.transform);
        card.currency = Obj("Currency", card.buttonBackground.transform);
        card.currencyImage = card.currency.AddComponent<Image>();
        card.currencyNormal = new Sprite("coin");
        card.currencyHard = new Sprite("gem");
        card.button = Obj("FreeButton", card.transform);
        card.lockImage = Img("Locked:", card.transform);
        card.notifImage = Img("NewNotification", card.transform);
        card.canvasGroup = card.gameObject.AddComponent<CanvasGroup>();
        return card;
    }

    static SkinsPopupController SkinsPopup()
    {
        SkinsPopupController popup = Comp<SkinsPopupController>("SkinsPopup", null);
        popup.popup = popup.gameObject;
        popup.buyButton = Obj("BuyButton", popup.transform);
        popup.priceText = Txt("Price", popup.buyButton.transform);
        popup.currency = Img("Currency", popup.buyButton.transform);
        popup.chefTransform = Obj("CookSpot", popup.transform).transform;
        popup.softCurrency = new Sprite("coin");
        popup.hardCurrency = new Sprite("gem");
        popup.littleBackground = Img("Background", popup.transform);
        popup.bigBackground = Img("BigBackground", popup.transform);
        popup.description = Txt("Description", popup.transform);
        popup.installButton = Obj("InstallButton", popup.transform);
        popup.freeButtonText = Txt("InstallText", popup.installButton.transform);
        // These bare buttons carry no component; they only show in the printout as '(CloseButton)'
        // and so on.
        Obj("CloseButton", popup.transform);
        Obj("NextButton", popup.transform);
        Obj("PrevButton", popup.transform);
        // The popup starts inactive, with popup.popup pointing at its own object.
        popup.gameObject.SetActive(false);
        return popup;
    }

    static GameObject BuildChefsPanel(GameControl gc, Transform panels)
    {
        RectTransform panel = RectObj("ChefsPanel", panels, -10, 0);
        for (int i = 0; i < 4; i++)
        {
            // Four chef cards at x -4.5, -1.5, 1.5 and 4.5, all inside the ±6 edge while the panel
            // is on screen; index is the card's slot.
            ChefsUI card = Comp<ChefsUI>("ChefCard" + i, panel, -4.5f + 3 * i, 0);
            card.index = i;
            card.tname = Txt("Name", card.transform);
            card.qty = Txt("Progress", card.transform);
            card.characterParent = Obj("CookSpot", card.transform).transform;
            card.background = card.gameObject.AddComponent<Image>();
            card.normalBackground = new Sprite("chef card");
            card.lockedBackground = new Sprite("chef card locked");
            card.selectedBackground = new Sprite("chef card selected");
            // The lock icon is a SpriteRenderer named 'Locked:', so it prints as a badge while
            // enabled.
            card.lockIcon = Comp<SpriteRenderer>("Locked:", card.transform);
            card.heartIcon = Img("Heart", card.transform);
            card.selectedIcon = Img("Selected:", card.transform);
            card.selectButton = Obj("SelectButton", card.transform);
            card.notified = Img("NewNotification", card.transform);
        }
        ChefPopup popup = Comp<ChefPopup>("ChefPopup", null);
        popup.popup = popup.gameObject;
        popup.chefTransform = Obj("CookSpot", popup.transform);
        popup.progress = Txt("Progress", popup.transform);
        popup.clientBar = Img("ProgressBar", popup.transform);
        Obj("CloseButton", popup.transform);
        popup.gameObject.SetActive(false);
        gc.chefPopup = popup;
        return panel.gameObject;
    }

    static GameObject BuildUpgradesPanel(Transform panels)
    {
        RectTransform panel = RectObj("UpgradesPanel", panels, 10, 0);
        UpgradesPanelController upgrades = panel.gameObject.AddComponent<UpgradesPanelController>();
        string[] names = { "More time", "Bigger tips", "More gems" };
        // Three rows at y 3, 1 and -1, one per name, each holding name, level and next-price texts
        // and a bare BuyButton.
        Transform[] rows = names.Select((n, i) => Obj("Upgrade" + i, panel, 0, 3 - 2 * i).transform).ToArray();
        upgrades.nameTexts = rows.Select((r, i) => Txt("Name", r, names[i])).ToArray();
        upgrades.levelTexts = rows.Select(r => Txt("Level", r)).ToArray();
        upgrades.priceTexts = rows.Select(r => Txt("NextPrice", r)).ToArray();
        foreach (Transform row in rows)
        {
            Obj("BuyButton", row);
        }
        return panel.gameObject;
    }

    static void BuildQuests(GameControl gc, Transform questsPanel)
    {
        // Runs from BuildPopups, after BuildMainHUD has made the quests panel and the achievements
        // scroller.
        QuestController quests = questsPanel.gameObject.AddComponent<QuestController>();
        quests.questAnimTime = 0.5f;
        quests.questsPanel = Obj("QuestList", questsPanel);
        quests.missionPanels = Enumerable.Range(0, 3).Select(i => Mission(quests.questsPanel.transform, i)).ToArray();
        quests.auxSprites = Sprites("quest icon", 9);
        // The chest claim button and the hint text share y -6, and the new-quests timer sits below
        // at -7.
        quests.claimButton = Obj("ChestClaimButton", questsPanel, 0, -6);
        quests.chestIcon = Img("Chest", quests.claimButton.transform);
        // The chest rocks from -5 to 5 and back along the curve.
        quests.chestAnim = new AnimationCurve(new Keyframe(0, -5), new Keyframe(0.5f, 5), new Keyframe(1, -5));
        quests.notification = Img("ChestNotification", quests.claimButton.transform);
        quests.completeQuestsText = Txt("ChestHint", questsPanel, "Complete the three quests to open the chest", 0, -6).gameObject;
        quests.resetText = Txt("NewQuestsIn", questsPanel, "", 0, -7);
        quests.resetPanel = Obj("ResetPanel", questsPanel);
        quests.resetPanel.SetActive(false);
        quests.resetTextClaimed = Txt("TimeLeft", quests.resetPanel.transform);
        quests.hardCoinResetButton = Obj("GemsResetButton", quests.resetPanel.transform);
        quests.resetQuestsPrice = Txt("ResetPrice", quests.hardCoinResetButton.transform);
        quests.videoResetButton = Obj("VideoResetButton", quests.resetPanel.transform);
        quests.claimedBackgroundColor = Color.gray;

        // One card for each entry in QuestController.achievements, placed on the achievements
        // scroller rather than on the quests panel.
        quests.achievementPanels = Enumerable.Range(0, QuestController.achievements.Count)
            .Select(i => AchievementCard(gc.achievementsScroller, i)).ToArray();
    }

    static MissionPanel Mission(Transform list, int slot)
    {
        // The three quests sit at y 5, 2 and -1.
        MissionPanel m = Comp<MissionPanel>("Quest" + slot, list, 0, 5 - 3 * slot);
        m.background = m.gameObject.AddComponent<Image>();
        m.description = Txt("Description", m.transform);
        m.progressionBarObject = Obj("Progress", m.transform);
        m.progressionBar = Img("QuestBar", m.progressionBarObject.transform);
        m.progressionText = Txt("ProgressText", m.progressionBarObject.transform);
        m.prizeText = Txt("Prize", m.transform);
        m.checkIcon = Img("Claimed:", m.transform);
        m.notifIcon = Img("QuestNotification", m.transform);
        // Describe prints '(ClaimButton)' only while this CanvasGroup is interactable.
        m.claimButton = Comp<CanvasGroup>("ClaimButton", m.transform);
        m.auxIcon = Img("Icon", m.transform);
        m.shakeIcon = Shake(m.transform);
        // Sitting under a MissionPanel, 'Icon' and 'RestaurantIcon' print their sprite name, such
        // as 'restaurant icon 2'.
        m.restaurantIcon = Img("RestaurantIcon", m.transform);
        m.restaurantSprites = Sprites("restaurant icon", GeneralStats.Restaurants);
        return m;
    }

    static ShakeIcon Shake(Transform parent)
    {
        ShakeIcon shake = Comp<ShakeIcon>("Shake", parent);
        shake.glass = Img("Glass", shake.transform);
        // Four colour layers; Describe prints each enabled layer as its colour's index in
        // shake.colors, or -1 when the colour isn't found there.
        shake.layers = Enumerable.Range(0, 4).Select(i => Img("Layer" + i, shake.transform)).ToArray();
        shake.sirup = Img("Sirup", shake.transform);
        shake.cream = Img("Cream", shake.transform);
        return shake;
    }

    static AchievementPanel AchievementCard(Transform scroller, int i)
    {
        // Cards step down 0.75 from y 11, so with the scroller at rest card 30 is at -11.5 and on
        // screen, while card 31 at -12.25 is past the edge.
        AchievementPanel a = Comp<AchievementPanel>("Achievement" + i, scroller, 0, 11 - 0.75f * i);
        a.description = Txt("Description", a.transform);
        a.progressText = Txt("ProgressText", a.transform);
        a.progressBar = Img("AchievementBar", a.transform);
        // Three tier stars named 'Tier1 claimed:' to 'Tier3 claimed:', which print as badges.
        a.tierStars = Enumerable.Range(0, 3).Select(s => Img("Tier" + (s + 1) + " claimed:", a.transform)).ToArray();
        a.rewardText = Txt("RewardGems", a.transform);
        a.claimButton = Obj("ClaimButton", a.transform);
        return a;
    }

    static void BuildRound(GameControl gc)
    {
        // The round HUD is parked at (20, 20), off screen, so its texts are neither printed nor
        // touched until it is moved.
        gc.ingameHUD = RectObj("IngameHUD", null, 20, 20);
        Transform hud = gc.ingameHUD;
        // GameHost.Serve reports the 'Tips' and 'TimeAdded' texts after each serve.
        gc.gameTimeText = Txt("TimeLeft", hud, "", 0, 10);
        gc.timeAddedText = Txt("TimeAdded", hud, "", 2, 10);
        gc.puntuacionText = Txt("Tips", hud, "", -3, 10);
        gc.sequenceIndicator = Txt("SequenceIndicator", hud);
        gc.sequenceDone = Txt("SequenceDone", hud);
        gc.debugTotal = Txt("DebugTotal", hud);
        gc.debugRest = Txt("DebugRest", hud);
        gc.debugRound = Txt("DebugRound", hud);
        gc.debugIngredients = Txt("DebugIngredients", hud);
        // The printout skips disabled texts, so these readouts stay out of it unless a script
        // enables them.
        foreach (Text debug in new[] { gc.sequenceIndicator, gc.sequenceDone, gc.debugTotal, gc.debugRest, gc.debugRound, gc.debugIngredients })
        {
            debug.enabled = false;
        }
        gc.extraPos = Obj("ExtraPos", hud).transform;
        gc.ingredient = Obj("Ingredient", hud);
        gc.separation = 0.3f;

        Cooking cooking = Comp<Cooking>("Game", null);
        cooking.game = cooking.gameObject;
        cooking.clientsParent = Obj("Clients", cooking.transform).transform;
        cooking.pause = Comp<PausePopup>("PausePopup", null);
        Obj("ResumeButton", cooking.pause.transform);
        Obj("LeaveButton", cooking.pause.transform);
        cooking.pause.gameObject.SetActive(false);

        // The results panel is parked off screen, the same as the round HUD.
        GameOverUI results = Comp<GameOverUI>("ResultsPanel", null, 20, 20);
        results.servedText = Txt("Served", results.transform, "", 0, 4);
        results.failedText = Txt("Failed", results.transform, "", 0, 3);
        results.tipsText = Txt("CoinsFromTips", results.transform, "", 0, 2);
        results.gemsText = Txt("GemsFromTips", results.transform, "", 0, 1);
        results.recordText = Txt("Record", results.transform, "", 0, 0);
        Obj("ContinueButton", results.transform, 0, -3);
        gc.gameOverPanel = results;

        ClienchefsGameOverController summary = Comp<ClienchefsGameOverController>("ClientsSummaryPanel", null);
        summary.levelBar = Img("LevelBar", summary.transform);
        summary.levelIcon = Comp<SpriteRenderer>("LevelIcon", summary.transform);
        summary.levelBarText = Txt("Level", summary.transform);
        summary.clientsContainers = Enumerable.Range(0, 3).Select(i => Obj("Client" + i, summary.transform, -3 + 3 * i, 2).transform).ToArray();
        summary.clientsExp = summary.clientsContainers.Select(c => Txt("Hearts", c)).ToArray();
        // The 'Doubled:' icons start disabled, so they print only once enabled.
        summary.clientsDoubleIcon = summary.clientsContainers.Select(c => Img("Doubled:", c, false)).ToArray();
        summary.videoButton = Obj("VideoButton", summary.transform, 2, -4);
        summary.continueButton = Obj("ContinueButton", summary.transform, -2, -4);
        summary.heartsController = Comp<HeartsController>("Hearts", summary.transform);
        summary.gameObject.SetActive(false);
        gc.clienchefsPanel = summary;
    }

    static void BuildPopups(GameControl gc)
    {
        gc.popupCanvas = Obj("PopupCanvas", null);
        gc.popupCanvas.SetActive(false);

        // Quests are built here, and each popup that follows is handed to that QuestController.
        BuildQuests(gc, gc.questsPanel.transform);
        QuestController quests = gc.questsPanel.GetComponent<QuestController>();

        CoinsPopup coins = Comp<CoinsPopup>("CoinsPopup", null);
        coins.popup = coins.gameObject;
        coins.coinsController = Counters("PopupCoins", coins.transform, 0, 11);
        coins.coinSpriteRenderer = Img("CoinIcon", coins.transform);
        coins.normalCoinSprite = new Sprite("coin");
        coins.hardCoinSprite = new Sprite("gem");
        coins.topText = Txt("Title", coins.transform);
        coins.coinNumberText = Txt("Amount", coins.transform);
        Obj("CloseButton", coins.transform);
        coins.gameObject.SetActive(false);
        quests.coinsPopup = coins;

        IngredientPopup ingredient = Comp<IngredientPopup>("RewardPopup", null);
        ingredient.popup = ingredient.gameObject;
        ingredient.topText = Txt("Title", ingredient.transform);
        ingredient.nameText = Txt("Name", ingredient.transform);
        ingredient.icon = Img("Icon", ingredient.transform);
        // Seven ingredient sprites and three extra sprites, named 'ingredient 0' to 'ingredient 6'
        // and 'extra 0' to 'extra 2'.
        ingredient.ingredientSprites = Sprites("ingredient", 7);
        ingredient.extraSprites = Sprites("extra", 3);
        ingredient.shakeIcon = Shake(ingredient.transform);
        Obj("CloseButton", ingredient.transform);
        ingredient.gameObject.SetActive(false);
        quests.ingredientPopup = ingredient;

        NewSkinPopupController skin = Comp<NewSkinPopupController>("NewSkinPopup", null);
        skin.popup = skin.gameObject;
        skin.chefTransform = Obj("CookSpot", skin.transform).transform;
        skin.titleText = Txt("Title", skin.transform);
        skin.nameText = Txt("Name", skin.transform);
        Obj("CloseButton", skin.transform);
        skin.gameObject.SetActive(false);
        quests.skinPopup = skin;

        StoreController store = Comp<StoreController>("StorePopup", null);
        store.coinsController = Counters("StoreCoins", store.transform, 0, 11);
        // Gem packs at y 6, 5 and 4 and coin packs at y 2, 1 and 0, with the quantity at x -3 and
        // the price at x 3; the restaurants pack price is at y -2.
        store.hardCoinsQty = Enumerable.Range(0, 3).Select(i => Txt("GemsPack" + i, store.transform, "", -3, 6 - i)).ToArray();
        store.hardCoinsPrice = Enumerable.Range(0, 3).Select(i => Txt("GemsPack" + i + "Price", store.transform, "", 3, 6 - i)).ToArray();
        store.coinsQty = Enumerable.Range(0, 3).Select(i => Txt("CoinsPack" + i, store.transform, "", -3, 2 - i)).ToArray();
        store.coinsPrice = Enumerable.Range(0, 3).Select(i => Txt("CoinsPack" + i + "Price", store.transform, "", 3, 2 - i)).ToArray();
        store.scenarioPackPrice = Txt("RestaurantsPackPrice", store.transform, "", 3, -2);
        Obj("CloseButton", store.transform);
        store.gameObject.SetActive(false);
        gc.store = store;

        OptionsPanel options = Comp<OptionsPanel>("OptionsPopup", null);
        // Each option state has its own image named with a colon, so the printout reads, for
        // example, 'Music: on' while that icon is enabled.
        options.musicOnIcon = Img("Music: on", options.transform);
        options.musicOffIcon = Img("Music: off", options.transform);
        options.connectedIcon = Img("Game services: signed in", options.transform);
        options.disconnectedIcon = Img("Game services: not signed in", options.transform);
        Obj("MusicButton", options.transform);
        Obj("GameServicesButton", options.transform);
        Obj("CloseButton", options.transform);
        options.gameObject.SetActive(false);
        gc.optionsMenu = options;

        // The log view starts inactive.
        gc.logGO = Obj("LogViewPanel", null);
        gc.logText = Txt("Log", gc.logGO.transform);
        gc.logGO.SetActive(false);
    }

    /// <summary>
    /// A coin and gem counter, each icon under its own counter object (the counter pops when a coin
    /// lands).
    /// </summary>
    static CoinsController Counters(string name, Transform parent, float x, float y)
    {
        CoinsController counters = Comp<CoinsController>(name, parent, x, y);
        // The coin side sits 3 left and the gem side 3 right; coinsTransform lists the coin icon
        // first and the gem icon second.
        Transform coins = Obj("CoinsCounter", counters.transform, -3, 0).transform;
        Transform gems = Obj("GemsCounter", counters.transform, 3, 0).transform;
        counters.coinsText = Txt("Coins", coins);
        counters.hardCoinsText = Txt("Gems", gems);
        counters.coinsTransform = new[] { Obj("CoinIcon", coins).transform, Obj("GemIcon", gems).transform };
        return counters;
    }

    /// <summary>
    /// A cook's figure prefab; index is its restaurant.
    /// </summary>
    static GameObject CookPrefab(int globalIndex)
    {
        // Named 'Cook' plus the index, and Describe reads the index back from the fifth character
        // on, so 'Cook13' looks up chefs[13]; renaming breaks that lookup.
        ChefController c = Comp<ChefController>("Cook" + globalIndex, null);
        Transform t = c.transform;
        // Integer division: cook 13 belongs to restaurant 3.
        c.index = globalIndex / 4;
        c.bodyRenderers = new[] { Comp<SpriteRenderer>("Body", t), Comp<SpriteRenderer>("Head", t) };
        c.armsRend = new[] { Comp<SpriteRenderer>("ArmL", t), Comp<SpriteRenderer>("ArmR", t) };
        c.arms = new[] { new Sprite("arm"), new Sprite("arm") };
        c.kigurumiHidden = new[] { Comp<SpriteRenderer>("Hair", t) };
        c.skinBody = Comp<SpriteRenderer>("CostumeBody", t);
        c.skinBack = Comp<SpriteRenderer>("CostumeBack", t);
        c.skinFront = Comp<SpriteRenderer>("CostumeFront", t);
        c.normalEyes = new[] { Comp<SpriteRenderer>("EyeL", t), Comp<SpriteRenderer>("EyeR", t) };
        c.fireEyes = Enumerable.Range(0, 6).Select(i => Comp<SpriteRenderer>("FireEye" + i, t)).ToArray();
        c.normalMouth = Comp<SpriteRenderer>("Mouth", t);
        c.normalMouthSprite = new Sprite("mouth");
        c.closedAngryMouth = new Sprite("angry mouth");
        c.happyMouthSprite = new Sprite("happy mouth");
        c.fire = new[] { Comp<SpriteRenderer>("Fire", t) };
        c.lockRenderer = Comp<SpriteRenderer>("Lock", t);
        c.notification = Comp<SpriteRenderer>("Notification", t);
        // Before MakePrefab, the figure's own ResetExpression, SetSkin and ActivateFire(false)
        // run, and the lock and notification renderers are then turned off.
        c.ResetExpression();
        c.SetSkin(null, null, null, null, false, -1);
        c.ActivateFire(false);
        c.lockRenderer.enabled = false;
        c.notification.enabled = false;
        EngineLoop.MakePrefab(c.gameObject);
        return c.gameObject;
    }

    static GameObject RestaurantPrefab(int index)
    {
        ScenarioContoller s = Comp<ScenarioContoller>("Restaurant" + index, null);
        s.index = index;
        // Each restaurant gets its own experience icon sprite, named by its index.
        s.experienceIcon = new Sprite("experience icon " + index);
        EngineLoop.MakePrefab(s.gameObject);
        return s.gameObject;
    }

    static GameObject ExitPopupPrefab()
    {
        ExitPopup popup = Comp<ExitPopup>("ExitPopup", null);
        Txt("Question", popup.transform, "Leave the game?");
        Obj("YesButton", popup.transform);
        Obj("NoButton", popup.transform);
        EngineLoop.MakePrefab(popup.gameObject);
        return popup.gameObject;
    }

    // ---- what the screen line prints beside the texts ----

    public static string PanelName(int activePanel)
    {
        // Maps GameControl.activePanel to a name in the panels' left-to-right order; 2, and any
        // value outside -2 to 1, prints Achievements.
        switch (activePanel)
        {
            case -2: return "Skins";
            case -1: return "Chefs";
            case 0: return "Quests";
            case 1: return "Upgrades";
            default: return "Achievements";
        }
    }

    public static bool IsStrip(Transform t)
    {
        // Matched by name only, so a renamed strip would be tested by OnScreen like any other
        // object.
        return t.name == "Panels" || t.name == "PagesStrip";
    }

    public static bool IsBar(GameObject go)
    {
        // Matched by name only: the main HUD's 'LevelBar' has no Image and prints through
        // Describe, while the summary's 'LevelBar' image prints as a percentage.
        return go.name.EndsWith("Bar");
    }

    /// <summary>
    /// Badges, and the icons whose name says what they show when lit ("Claimed:", "Music: on").
    /// </summary>
    public static bool IsBadge(GameObject go)
    {
        return go.name.EndsWith("Notification") || go.name.Contains(":");
    }

    /// <summary>
    /// The cooks standing on screen, the restaurant and its curtain, the buttons that can be pressed.
    /// </summary>
    public static string Describe(GameObject go)
    {
        // The first match wins, in the order below, so a cook is never also printed as a button.
        ChefController cook = go.GetComponent<ChefController>();
        if (cook != null)
        {
            // A cook that also carries a ClientController prints as a client, together with its
            // state.
            ClientController client = go.GetComponent<ClientController>();
            return (client != null ? "client " : "cook ") + GeneralStats.chefs[int.Parse(go.name.Substring(4))].Name()
                + (client != null ? " (" + client.state + ")" : string.Empty)
                + (cook.lockRenderer.enabled ? " (locked)" : string.Empty)
                + (cook.skinID >= 0 ? " wearing costume " + cook.skinID : string.Empty)
                + (cook.fire[0].enabled ? " on fire" : string.Empty);
        }
        ShakeIcon shake = go.GetComponent<ShakeIcon>();
        if (shake != null && shake.glass.enabled)
        {
            return "shake icon: colours " + string.Join(" ", shake.layers.Where(l => l.enabled).Select(l => shake.colors.ToList().IndexOf(l.color)))
                + (shake.sirup.enabled ? " + chocolate syrup" : string.Empty) + (shake.cream.enabled ? " + cream" : string.Empty);
        }
        Image icon = go.GetComponent<Image>();
        // Mission icons: an enabled image with a sprite, whose name ends in 'Icon', directly under
        // a MissionPanel.
        if (icon != null && icon.enabled && icon.sprite != null && go.name.EndsWith("Icon") && go.transform.parent.GetComponent<MissionPanel>() != null)
        {
            return "icon: " + icon.sprite.name;
        }
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (go.name == "LevelBar" && group != null)
        {
            // Alpha 1 reads as shown, 0 as hidden, and anything in between as fading.
            return "xp bar " + (group.alpha >= 1 ? "shown" : group.alpha <= 0 ? "hidden" : "fading");
        }
        SkinPanel card = go.GetComponent<SkinPanel>();
        if (card != null)
        {
            return "costume " + card.skinID;
        }
        if (go.name == "NoCostumeCard")
        {
            return "no costume (SkinsController.RemoveSkin)";
        }
        ScenarioContoller restaurant = go.GetComponent<ScenarioContoller>();
        if (restaurant != null)
        {
            return "restaurant " + restaurant.index + ": " + Localization.GetText("restaurant_names", restaurant.index);
        }
        IngameCurtainController curtain = go.GetComponent<IngameCurtainController>();
        if (curtain != null)
        {
            return "restaurant curtain: " + (curtain.curtain.localPosition == curtain.openPosition ? "open" : curtain.curtain.localPosition == curtain.closedPosition ? "closed" : "opening");
        }
        // Buttons print by name in brackets unless a CanvasGroup on them is non-interactable;
        // buttons without one always print.
        if (go.name.EndsWith("Button") && (group == null || group.interactable))
        {
            return "(" + go.name + ")";
        }
        return null;
    }

    // ---- building blocks ----

    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Parenting with worldPositionStays false and then setting localPosition makes x and y
            // relative to the parent: card 5 at (-1, -1) on the page at x 10 stands at (9, -1)
            // within the strip.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static RectTransform RectObj(string name, Transform parent, float x, float y)
    {
        // Created with a RectTransform, so the cast at the end holds.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return (RectTransform)go.transform;
    }

    static T Comp<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        // Each call makes a new object carrying just its Transform and this one component.
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    static Text Txt(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        Text t = Comp<Text>(name, parent, x, y);
        // An empty text, which is the default, is skipped by the printout.
        t.text = text;
        return t;
    }

    static Image Img(string name, Transform parent, bool enabled = true)
    {
        Image image = Comp<Image>(name, parent);
        // A disabled image stays out of the bar, badge and icon lines until a script enables it.
        image.enabled = enabled;
        return image;
    }

    static Sprite[] Sprites(string name, int count)
    {
        // Sprites are named 'name i', so Sprites("quest icon", 9) gives 'quest icon 0' to 'quest
        // icon 8'.
        return Enumerable.Range(0, count).Select(i => new Sprite(name + " " + i)).ToArray();
    }
}
