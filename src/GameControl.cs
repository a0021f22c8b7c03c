/*
 * Runs the app's main screen and switches between menu and gameplay for a Unity cooking game.
 * Start brings up the save, config, analytics, audio and localization services, then builds the
 * selected scenario and opens the main menu. After that, button handlers slide a horizontal strip
 * of menu panels, unlock restaurants with hard coins and start or leave a round through Cooking.
 * Update animates the XP bar, handles the back key and applies any pending save merge.
 * CheckUnlocks grants three special skins and runs from Start, from the Octahedron action hook and
 * when focus returns. Most state is kept in GeneralStats prefs and in the static instance,
 * activePanel and panelVeilActive, which other controllers read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Scene singleton: Awake publishes it as instance, so other scripts reach this object through
/// GameControl.instance.
/// </summary>
public class GameControl : MonoBehaviour {
    public Text sequenceIndicator;
    public Text sequenceDone;
    public Transform extraPos;
    public GameObject ingredient;
    public float separation;

    /// <summary>
    /// Set in Awake and never cleared, so it points to the latest GameControl that woke.
    /// </summary>
    public static GameControl instance;

    public RectTransform ingameHUD;
    public RectTransform mainHUD;
    public Text puntuacionText;

    public enum GameStatus { main, playing, gameOver };
    /// <summary>
    /// main while the menu is shown, playing from StartGame on. It is set back to main only by
    /// EnterMain, and only main lets Update apply a pending save merge.
    /// </summary>
    [HideInInspector]
    public GameStatus status;

    /// <summary>
    /// Once the upgrades panel has been active during a RefreshNotified call, this stays true.
    /// After that RefreshNotified never lights the upgrades badge again while the app runs.
    /// </summary>
    public static bool upgradeNotified = false;

    public GameObject[] scenarios;
    public RectTransform panelsContainer;
    public Material harcodeMaskMaterial;
    public Transform topLine;
    public Transform bottomLine;

    public GameObject questsPanel;
    public RectTransform questsPanelRect;
    public GameObject achievementsPanel;
    public RectTransform achievementsPanelRect;
    public Transform achievementsScroller;
    public ScrollRect achievementsScrollRect;
    public GameObject upgradesPanel;
    public GameObject newUpgradesPanel;
    public GameObject chefsPanel;
    public RectTransform skinsPanelRect;
    public StoreController store;
    public OptionsPanel optionsMenu;
    public GameObject eventSystem;
    public GameObject popupCanvas;
    public GameObject storeButton;
    public Image storeNotification;
    public IngameCurtainController curtain;
    public Text lvl;
    public Image lvlBar;
    public GameObject lvlBarObject;
    public Text record;
    public GameObject[] characterPrefs;
    public RectTransform[] lockedPanelVeils;
    public Sprite shareIconIOS;
    public GameObject exitPopup;
    public Transform exitPopupContainer;
    public ChefPopup chefPopup;

    public ClienchefsGameOverController clienchefsPanel;
    
    ExitPopup exitPopupInstance;

    /// <summary>
    /// Which menu panel the strip shows: -2 after Skins, -1 after Chefs, 0 after Quests, 1 after
    /// Upgrades, 2 after Achievements. RefreshNotified maps button i to panel i - 2.
    /// </summary>
    public static int activePanel;
    /// <summary>
    /// True while the selected chef's restaurant is locked; RefreshLockedPanels drops the veils
    /// when it is true.
    /// </summary>
    internal static bool panelVeilActive;
    
    ChefController chef_p;
    /// <summary>
    /// Resolves the chef lazily from MainMenuController. It asks again whenever the cached one is
    /// null or MainMenuController.unknownChef is set, so a chef assigned here can be replaced on
    /// the next read.
    /// </summary>
    public ChefController chef{
        get{
            if(chef_p == null || MainMenuController.unknownChef) {
                chef_p = MainMenuController.instance.ActualSelectedChef();
            }
            return chef_p;
        }
        set{
            chef_p = value;
        }
    }
    #region DebugGUI
    GUIStyle customButton;
    PrefInt debug_m_size;
    /// <summary>
    /// Created on first read as a PrefInt under the key "debug_size", merging by
    /// Pref.MergeType.Greater with 16 as the starting value.
    /// </summary>
    public PrefInt debug_size {
        get{
            if(debug_m_size == null) {
                debug_m_size = new PrefInt("debug_size", Pref.MergeType.Greater, 16, true);
            }
            return debug_m_size;
        }
    }
    #endregion

    GameObject blocker;
    bool active = false;

    /// <summary>
    /// Declared here, but no code in this class assigns or calls it.
    /// </summary>
    static Action hr;

    void Awake() {
        instance = this;
        // Every Unity log message is added to log, one per line. The buffer is trimmed only when
        // Pause opens the log view.
        Application.logMessageReceived += (condition, stackTrace, type) => log += condition + "\n";
    }

    int pagina = 0;
    float tuner = 0;
    bool explanation = false;
    string explanationText = string.Empty;

    bool debugForceRepeat;

    /// <summary>
    /// Text shown by the pause log view, filled by the handler set up in Awake.
    /// </summary>
    [HideInInspector]
    public string log = string.Empty;
    
    #region randomizer
    /// <summary>
    /// Picks a number in the inclusive range [from, to], skipping excluded values, by weighted
    /// roulette. Each allowed number keeps its weight from _probs, or 1 when no weights are given.
    /// A random point in [0, total] is matched to the first cumulative weight that reaches it.
    /// Example: from 1, to 3, excluded {2}, weights [1, 2, 3] gives candidates [1, 3] with weights
    /// [1, 3] and total 4. A roll of 0.8 returns 1 and a roll of 2.5 returns 3. excluded must not
    /// be null.
    /// </summary>
    public static int GiveMeANumber(int from, int to, HashSet<int> excluded, float[] _probs = null) {

        var ok = new List<int>(32);

        var probs = new List<float>(32);
        // One weight is needed per number in the range, excluded ones included, because weights
        // are looked up by i - from.
        if(_probs != null && _probs.Length != to - from + 1) {
            Debug.LogError("mismatch between pobabilities and numbers qty");
            return int.MinValue;
        }

        for(int i = from; i <= to; i++) {
            if(!excluded.Contains(i)) {
                ok.Add(i);
                if(_probs != null) {
                    probs.Add(_probs[i - from]);
                }
                else {
                    probs.Add(1);
                }
            }
        }
        // Every number excluded: int.MinValue tells the caller nothing could be picked.
        if(ok.Count <= 0) {
            return int.MinValue;
        }

        float total = 0;
        for(int i = 0; i < probs.Count; i++) {
            total += probs[i];
        }

        int resultIndex = -1;
        float rnd = UnityEngine.Random.Range(0f, total);
        float acum = 0;
        // Stops at the first slot whose running sum reaches the roll. If all weights are zero, the
        // roll and sum are both 0, so the first candidate wins.
        for(int i = 0; i < probs.Count && resultIndex < 0; i++) {
            acum += probs[i];
            if(rnd <= acum) {
                resultIndex = i;
            }
        }

        return ok[resultIndex];
    }
    #endregion

    #region First time mode
    /// <summary>
    /// Objects hidden while the first-time mode is on and shown again by ResetFirstTime.
    /// </summary>
    [Header("First time mode")]
    public GameObject[] firstTimeDisable;
    public GameObject firstTimePlayButton;
    bool firstTimeActive = false;
    /// <summary>
    /// Entered from Start when no order has ever been completed. It hides the listed objects,
    /// blocks drag input and shows only the first-time play button.
    /// </summary>
    void PrepareForFirstTime() {
        firstTimeActive = true;
        for(int i = 0; i < firstTimeDisable.Length; i++) {
            firstTimeDisable[i].SetActive(false);
        }
        MainMenuController.instance.SetFirstTime();
        DragController.blockInteraction = true;
        firstTimePlayButton.SetActive(true);
    }

    /// <summary>
    /// Does nothing unless PrepareForFirstTime ran, so EnterMain can call it every time.
    /// </summary>
    void ResetFirstTime() {
        if(firstTimeActive) {
            firstTimeActive = false;
            for(int i = 0; i < firstTimeDisable.Length; i++) {
                firstTimeDisable[i].SetActive(true);
            }
            MainMenuController.instance.CancelFirstTime();
            DragController.blockInteraction = false;
            firstTimePlayButton.SetActive(false);
        }
    }
    #endregion

    bool pause;
    bool refreshed;

    void RefreshRecord() {
        record.text = Localization.GetText("main_menu", 4, false) + " " + GeneralStats.totalRecord.content;
    }

    /// <summary>
    /// Resets the main menu layout and texts. With avoidMenu the panel strip snaps to position 0
    /// with no tween or sound. Otherwise it goes through Quests, which animates without a click.
    /// </summary>
    void EnterMain(bool avoidMenu = false) {
        mainHUD.anchoredPosition = Vector3.zero;
        // Scrolls the achievements list back to the top, keeping its x and z.
        achievementsScroller.localPosition = new Vector3(achievementsScroller.localPosition.x, 0, achievementsScroller.localPosition.z);
        RefreshNotified();
        MainMenuController.instance.ResetPos();
        MainMenuController.instance.RefreshLocked();
        RefreshTexts();
        RefreshRecord();
        ResetFirstTime();
        RefreshLvl();
        if(!avoidMenu) {
            Quests(true);
        }
        else {
            activePanel = 0;
            iTween.Stop(gameObject);
            SetPanelContainerAnchoredPosition(0);
        }
        status = GameStatus.main;
    }

    public Text debugTotal;
    public Text debugRest;
    public Text debugRound;
    public Text debugIngredients;

    /// <summary>
    /// Both coin refresh methods make the same SoftRefresh call on coinsController.
    /// </summary>
    public void RefreshHardCoins() {
        coinsController.SoftRefresh();
    }

    public void RefreshCoins() {
        coinsController.SoftRefresh();
    }

    public CoinsController coinsController;
    public Image[] menuNotifications;
    public Image[] menuButtonsBackground;
    public Image[] menuButtonsIcons;
    public Sprite menuButtonBackgroundNormal;
    public Sprite menuButtonBackgroundSelected;
    public Color menuButtonsIconColorNormal;
    public Color menuButtonsIconColorSelected;

    void Start() {

        // Start runs in this order: save and config, online services, ads, localization and
        // analytics, then audio. Menu controllers, scenario, quests and the main menu follow.
        Application.targetFrameRate = 60;
        Hedron.Legal.RefreshConsent();

        // Subscribed before SaveCentral.Initialize, so a merge made during initialization also
        // raises the flag. Update then applies it once the menu is active.
        SaveCentral.onMerge += (syncState) => {
            refreshed = true;
        };
        SaveCentral.Initialize();
        ServerConfigs.Initialize();

        if(Options.connected.content) {
            GCenter.Initialize();
        }

        Octahedron.Initialize();
        Hedron.Publi.Initialize(Hedron.Publi_IronSource.instance);
        Localization.Initialize();
        StaticAnalytics.Initialize();

        MelvovexAudio.musicVolume = Options.music.content ? 1 : 0;
        MelvovexAudio.WEvent("app_start", 0, 1, 1);
        // Restaurant 0 is forced to unlocked, so a fresh save always has one playable restaurant.
        if(!GeneralStats.unlockedRestaurants.prefs[0].content) {
            GeneralStats.unlockedRestaurants.prefs[0].SetValue(true, false);
        }
        
        SetPanelContainerAnchoredPosition(0);

        // Skin dictionaries and the main menu are set up first. ChangeScenario reads chef, which
        // is resolved through MainMenuController.
        SkinsController.instance.PrepareDictionaries();
        MainMenuController.instance.Initialize();
        SkinsController.instance.Initialize();
        GeneralStats.UpdateData();

        ChangeScenario(GeneralStats.actualScenario.content);
        QuestController.instance.Initialize();
        QuestController.instance.RefreshAchievementsPanel(true);
        
        // Snaps to the quests panel with no slide or sound.
        EnterMain(avoidMenu: true);
        if(GeneralStats.ordersCompleted.content <= 0) {
            PrepareForFirstTime();
        }
		// Parks the in-game HUD and the game-over panel at a fixed world position. StartGame and
		// EndGame move HUDs in and out the same way.
		ingameHUD.position = new Vector3(20, 20, 0);
        gameOverPanel.transform.position = new Vector3(20, 20, 0);
        Cooking.instance.game.SetActive(false);
        coinsController.Initialize("InGameInterface", 20);
        chef.ActivateFire(false);

		// Each finished Octahedron action, successful or not, re-checks the special skin unlocks.
		Octahedron.actionEnd += (bool success) =>  {
            CheckUnlocks();
        };
        Octahedron.CheckUnlocks(() =>  { instance.CheckUnlocks(); });

        UpgradesPanelController.instance.Refresh();

		CheckUnlocks();

        Debug.Log(ControlString());
        // With no Curtain in the scene, input and the intro animation start right away.
        if(Curtain.instance == null) {
            AllowItneraction();
            StartAnim();
        }
        MainMenuController.avoidSFX = false;
        NotificationsManager.Initialize();

    }

    public void RefreshLocalizetdTexts() {
        RefreshRecord();
        UpgradesPanelController.instance.RefreshLocalizedTexts();
        SkinsController.instance.RefreshPanelsText();
    }

    /// <summary>
    /// Runs one Update pass in sync before starting. Status is still main here, so any pending save
    /// merge is applied before GoPlay.
    /// </summary>
    public void FirstTime() {
        Update();
        GoPlay();
    }

    /// <summary>
    /// Input only works once the event system is active. OnApplicationFocus also uses it to tell
    /// whether the app has finished starting.
    /// </summary>
    public void AllowItneraction() {
        eventSystem.SetActive(true);
    }

    /// <summary>
    /// The scenario object now in the scene, replaced by ChangeScenario.
    /// </summary>
    [HideInInspector]
    public ScenarioContoller actualScenario;

    /// <summary>
    /// Instantiates the scenario prefab only when the index differs from the loaded one, destroying
    /// the old instance. Repeat calls with the same index just refresh the curtain, veils, XP bar
    /// and panels.
    /// </summary>
    public void ChangeScenario (int scenarioIndex) {
        if(actualScenario == null || scenarioIndex != actualScenario.index) {
            if(actualScenario != null) {
                UnityEngine.Object.Destroy(actualScenario.gameObject);
            }
            actualScenario = UnityEngine.Object.Instantiate(scenarios[scenarioIndex]).GetComponent<ScenarioContoller>();
        }
        chef.ActivateFire(false);
        panelVeilActive = !GeneralStats.unlockedRestaurants.prefs[chef.index].content;
        RefreshLockedPanels();
        // An unlocked restaurant opens the curtain. The first time it is opened it closes again
        // and plays the opening animation with confetti and sound, then sets firstScenarioOpen so
        // this happens once per restaurant.
        if(GeneralStats.unlockedRestaurants.prefs[chef.index].content) {
            curtain.SetOpen();
            if(!GeneralStats.firstScenarioOpen.prefs[chef.index].content) {
                curtain.SetClosed();
                curtain.StartAnim();
                ConfetiController.instance.Play();
                MelvovexAudio.WEvent("wee", 0, 1, 1);
                GeneralStats.firstScenarioOpen.prefs[chef.index].SetValue(true, false);
                chef.HappyFace();
            }

            ChefsUI.RefreshAll(GeneralStats.actualScenario.content);

            QuestController.instance.LoadQuests();
            ShowXPBar();
        }
        else {
            // A locked restaurant hides the level bar and keeps the curtain closed.
            if(lvlBarObject.activeSelf) {
                lvlBarObject.SetActive(false);
            }
            curtain.SetClosed();
        }
        RefreshLvl();
        SkinsController.instance.RefreshPanels();
    }

    /// <summary>
    /// Levels are stored from 0, so the label shows level + 1. The bar fills by current XP over the
    /// XP needed for that level. Levels past the end of lvlXP reuse its last entry: with 4 entries,
    /// level 5 divides by lvlXP[3]. Both sides are cast to float so the division is not done in
    /// integers.
    /// </summary>
    public void RefreshLvl() {
        if(lvlBarObject.activeSelf != GeneralStats.unlockedRestaurants.prefs[chef.index].content) {
            lvlBarObject.SetActive(GeneralStats.unlockedRestaurants.prefs[chef.index].content);
        }
        lvl.text = "" + (GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content + 1);
        lvlBar.fillAmount = (float) GeneralStats.zonesActualXP.prefs[GeneralStats.actualScenario.content].content / (float) (GeneralStats.lvlXP[Mathf.Min(GeneralStats.lvlXP.Length - 1, GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content)]);
    }

    /// <summary>
    /// Wraps forward: with 4 scenarios, index 3 goes to 0.
    /// </summary>
    public void NextScenario() {
        GeneralStats.actualScenario.SetValue((GeneralStats.actualScenario.content + 1) % scenarios.Length, false);
        ChangeScenario(GeneralStats.actualScenario.content);
    }

    /// <summary>
    /// Wraps backward: with 4 scenarios, index 0 goes to 3.
    /// </summary>
    public void PrevScenario() {
        GeneralStats.actualScenario.SetValue(GeneralStats.actualScenario.content - 1 < 0 ? scenarios.Length - 1 : GeneralStats.actualScenario.content - 1, false);
        ChangeScenario(GeneralStats.actualScenario.content);
    }

    /// <summary>
    /// Builds a short id line for the startup log: version, then the Octahedron id, or "??" when
    /// empty. When GCenter.id and the stored gc_id differ, both are listed, with "???" for an empty
    /// one. Otherwise the shared one is listed once.
    /// </summary>
    string ControlString() {
        string control = Application.version + " | ";

        if(string.IsNullOrEmpty(Octahedron.id.content)) {
            control += "??\n";
        }
        else {
            control += Octahedron.id.content + "\n";
        }
        if(GCenter.id != Octahedron.gc_id.content) {
            if(string.IsNullOrEmpty(GCenter.id)) {
                control += "???\n";
            }
            else {
                control += GCenter.id + "\n";
            }
            if(string.IsNullOrEmpty(Octahedron.gc_id.content)) {
                control += "???\n";
            }
            else {
                control += Octahedron.gc_id.content + "\n";
            }
        }
        else if(string.IsNullOrEmpty(Octahedron.gc_id.content)) {
            control += "???\n";
        }
        else {
            control += Octahedron.gc_id.content + "\n";
        }


        return control;
    }

    /// <summary>
    /// Swaps the HUDs: the in-game HUD snaps to anchored zero and the main HUD is parked at the
    /// fixed world position. Cooking then starts and its game object is activated.
    /// </summary>
    void StartGame() {
        
		debugRest.text = "t_sumado: 0";
        MelvovexAudio.WEvent("ingame", 0, 1, 1);
        ingameHUD.anchoredPosition = Vector3.zero;
        mainHUD.position = new Vector3(20, 20, 0);
        Cooking.instance.StartGame();
        status = GameStatus.playing;
        Cooking.instance.game.SetActive(true);
    }

    /// <summary>
    /// Turns on one badge per menu button: 0 skins, 1 chefs, 2 quests, 3 upgrades, 4 achievements.
    /// A badge is never shown for the panel that is now active.
    /// </summary>
    public void RefreshNotified() {
        menuNotifications[0].enabled = false;
        if(activePanel != -2) {
            for(int i = 0; i < GeneralStats.newSkinsUnlocked.prefs.Length; i++) {
                if(GeneralStats.newSkinsUnlocked.prefs[i].content) {
                    menuNotifications[0].enabled = true;
                    break;
                }
            }
        }

        menuNotifications[1].enabled = false;
        
        // Chefs are stored four per scenario: scenario 2 checks entries 8 to 11.
        for(int i = 0; activePanel != -1 && i < 4; i++) {
            if(GeneralStats.chefs[GeneralStats.actualScenario.content * 4 + i].NewChef()) {
                menuNotifications[1].enabled = true;
            }
        }

        
        menuNotifications[2].enabled = false;
        var missionsDone = true;
        // The quests badge lights for any finished but unclaimed quest. When every active quest
        // has been claimed and the chest has not, the chest lights it too.
        for(int i = 0; activePanel != 0 && i < QuestController.instance.activeQuests.Length; i++) {
            if(QuestController.instance.activeQuests[i].progress.content >= QuestController.instance.activeQuests[i].qty && !QuestController.instance.activeQuests[i].claimed.content) {
                menuNotifications[2].enabled = true;
            }
            if(!QuestController.instance.activeQuests[i].claimed.content) {
                missionsDone = false;
            }
        }

        if(activePanel != 0 && missionsDone && !GeneralStats.chestClaimed.content) {
            menuNotifications[2].enabled = true;
        }
        

        menuNotifications[3].enabled = false;
        if(activePanel != 1) {
            if(!upgradeNotified) {
                // Each upgrade line looks at the price of the next level. It is skipped when that
                // level is past the end of the price table. Example: level 2 with 5 prices lights
                // the badge if price[3] <= coins.
                if(GeneralStats.timeUpgradeLvl.content + 1 < GeneralStats.timeUpgradesPrice.Length && GeneralStats.timeUpgradesPrice[GeneralStats.timeUpgradeLvl.content + 1] <= GeneralStats.coins.content) {
                    menuNotifications[3].enabled = true;
                }
                if(GeneralStats.tipsUpgradeLvl.content + 1 < GeneralStats.tipsUpgradesPrice.Length && GeneralStats.tipsUpgradesPrice[GeneralStats.tipsUpgradeLvl.content + 1] <= GeneralStats.coins.content) {
                    menuNotifications[3].enabled = true;
                }
                if(GeneralStats.gemsUpgradeLvl.content + 1 < GeneralStats.gemsUpgradesPrice.Length && GeneralStats.gemsUpgradesPrice[GeneralStats.gemsUpgradeLvl.content + 1] <= GeneralStats.coins.content) {
                    menuNotifications[3].enabled = true;
                }
            }
        }
        else {
            upgradeNotified = true;
        }


        menuNotifications[4].enabled = false;
        for(int i = 0; activePanel != 2 && i < QuestController.achievements.Count; i++) {
            // claimedStatus counts claimed tiers. Below 3, it indexes the threshold of the next
            // tier to check progression against.
            if(QuestController.achievements[i].claimedStatus.content < 3 && QuestController.achievements[i].progression.content >= QuestController.achievements[i].qty[QuestController.achievements[i].claimedStatus.content]) {
                menuNotifications[4].enabled = true;
                break;
            }
        }

        for(int i = 0; i < menuButtonsBackground.Length; i++) {
            // Button i is highlighted when activePanel == i - 2, so button 0 matches -2 and button
            // 4 matches 2.
            menuButtonsBackground[i].sprite = (activePanel == i - 2 ? menuButtonBackgroundSelected : menuButtonBackgroundNormal);
            menuButtonsIcons[i].color = (activePanel == i - 2) ? menuButtonsIconColorSelected : menuButtonsIconColorNormal;
        }

        storeNotification.enabled = GeneralStats.packBAvailable.content;
    }

    /// <summary>
    /// Only hides the game and refreshes coins. HardLeave also resets the panels and goes back to
    /// the menu.
    /// </summary>
    public void EndGame() {

        Cooking.instance.game.SetActive(false);
        ingameHUD.position = new Vector3(20, 20, 0);
        RefreshCoins();
        RefreshHardCoins();
    }

    /// <summary>
    /// Leaves a round straight to the menu. It refreshes quests and achievements, hides the
    /// game-over panel and snaps the strip to 0. EnterMain(false) then runs Quests, which slides
    /// from there to the quests panel unless activePanel is already 0.
    /// </summary>
    public void HardLeave() {
        Cooking.instance.game.SetActive(false);
        ingameHUD.position = new Vector3(20, 20, 0);
        RefreshCoins();
        RefreshHardCoins();
        QuestController.instance.RefreshMissionsPanel();
        QuestController.instance.RefreshAchievementsPanel(true);
        gameOverPanel.transform.position = new Vector3(20, 20, 0);
        SetPanelContainerAnchoredPosition(0);
        EnterMain(false);
    }

    public GameOverUI gameOverPanel;
    public GameObject logGO;
    public Text logText;

    public Transform interfaceOrderPosition;
    public Transform interfaceOrderObject;
    public Text gameTimeText;
    public Text timeAddedText;
    /// <summary>
    /// Counted down by Update during play; timeAddedText is cleared once it drops below zero.
    /// </summary>
    [HideInInspector]
    public float timeAddedTimer;

    /// <summary>
    /// From the game-over panel, control moves to the clienchefs panel. ExitClienchefsPanel later
    /// returns to the menu.
    /// </summary>
    public void ExitGameOver() {
        gameOverPanel.transform.position = new Vector3(20, 20, 0);
        clienchefsPanel.EnterPanel();
    }
    public void ExitClienchefsPanel() {
        clienchefsPanel.gameObject.SetActive(false);
        // activePanel is set to 0 and the strip snapped before EnterMain. Quests then skips the
        // slide and plays the quest animations at once.
        activePanel = 0;
        iTween.Stop(gameObject);
        SetPanelContainerAnchoredPosition(0);
        EnterMain(false);
    }

    void GoPlay() {
        // The play-press analytics event is sent only while no order has been completed.
        if(GeneralStats.ordersCompleted.content <= 0) {
            StaticAnalytics.PressedPlay((int) StaticAnalytics.GetTime());
        }
        GeneralStats.firstScenarioGame.prefs[GeneralStats.actualScenario.content].SetValue(true, false);
        MainMenuController.instance.PrepareForPlay();
        StartGame();
    }

    /// <summary>
    /// Until the first order is done, play works even when the main menu is not Ready. An unlocked
    /// restaurant starts a round. A locked one either opens the store when hard coins are short, or
    /// is bought with them and unlocked.
    /// </summary>
    public void PlayButton() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        if(!MainMenuController.instance.Ready() && GeneralStats.ordersCompleted.content > 0) {
            return;
        }

        if(GeneralStats.unlockedRestaurants.prefs[chef.index].content) {
            GoPlay();
            return;
        }

        if(GeneralStats.hardCoins.content < GeneralStats.scenarioPrices[chef.index]) {
            Store();
            return;
        }

        // Marks this restaurant as newly unlocked. Share and ShareCallback use it to grant the
        // share reward.
        MainMenuController.newScenario = chef.index;
        GeneralStats.unlockedRestaurants.prefs[chef.index].SetValue(true, false);
        MainMenuController.instance.EnableButtons();
        chef.SetLocked(false);
        GeneralStats.hardCoins.Add(-GeneralStats.scenarioPrices[chef.index]);
        panelVeilActive = !GeneralStats.unlockedRestaurants.prefs[chef.index].content;
        RefreshLockedPanels();
        instance.RefreshCoins();
        SkinsController.instance.RefreshPanels();
        QuestController.instance.LoadQuests();
        MainMenuController.instance.RefreshLocked();
        RefreshTexts();
        ConfetiController.instance.Play();
        MelvovexAudio.WEvent("wee", 0, 1, 1);
        GeneralStats.firstScenarioOpen.prefs[chef.index].SetValue(true, false);
        chef.HappyFace();
        QuestController.instance.EvaluateAchievements();
        QuestController.instance.RefreshAchievementsPanel(true);

        // Counted after the unlock above, so the number includes the restaurant just bought.
        int unlockedCount = 0;
        foreach(var restaurant in GeneralStats.unlockedRestaurants.prefs) {
            if(restaurant.content) {
                unlockedCount++;
            }
        }
        StaticAnalytics.CharUnlock(unlockedCount, chef.index);

        // Only the first active quest is checked; it is re-evaluated when its objective is a
        // restaurant unlock.
        var objective = QuestController.instance.activeQuests[0].objective;
        switch(objective) {
            case QuestController.Objective.RestaurantArtic:
            case QuestController.Objective.RestaurantJapanese:
            case QuestController.Objective.RestaurantJungle:
            case QuestController.Objective.RestaurantChinese:
            case QuestController.Objective.RestaurantGerman:
            case QuestController.Objective.RestaurantUnicorn:
            case QuestController.Objective.RestaurantMexican:
            case QuestController.Objective.RestaurantSpanish:
            case QuestController.Objective.RestaurantVeggie:
                QuestController.instance.EvaluateQuests(0, 0, objective);
                break;
        }

        ChefsUI.RefreshAll(GeneralStats.actualScenario.content);
        QuestController.instance.RefreshMissionsPanel();
        QuestController.instance.PrepareAnim();
        QuestController.instance.DoAnim();
        RefreshLvl();
        curtain.StartAnim();
    }

    /// <summary>
    /// Toggles pause. While paused, time scale is 0 and the log panel is shown. A log over 6000
    /// characters is cut to its last 5000 first.
    /// </summary>
    public void Pause() {
        pause = !pause;
        if(pause) {

            if(log.Length > 6000) {
                log = log.Substring(log.Length - 5000);
            }
            logText.text = log;
            Time.timeScale = 0f;
            logGO.SetActive(true);
        }
        else {

            Time.timeScale = 1f;
            logGO.SetActive(false);
        }
    }

    public void Share() {
        AlternateShare.instance.PrepareForSkin(GeneralStats.skinsEquipped.prefs[chef.index].content, ShareCallback);
        StaticAnalytics.Share("Character", GeneralStats.chefsEquipped.prefs[chef.index].content.ToString(), !GeneralStats.dailyShareGemClaimed.content);
        if(MainMenuController.newScenario == chef.index) {
            StaticAnalytics.Share("Restaurant", chef.index.ToString(), !GeneralStats.dailyShareGemClaimed.content);
        }
    }

    /// <summary>
    /// Grants 1 hard coin only when sharing the restaurant just unlocked and the daily share gem is
    /// unclaimed. newScenario is then reset to -1, so later shares give nothing.
    /// </summary>
    public void ShareCallback() {
        if(MainMenuController.newScenario == chef.index && !GeneralStats.dailyShareGemClaimed.content) {
            GeneralStats.dailyShareGemClaimed.SetValue(true, false);
            MainMenuController.newScenario = -1;
            coinsController.StartAnim(1, MainMenuController.instance.shareGem.transform.position, 1, true);
            GeneralStats.AddHardCoins(1);
            MainMenuController.instance.EnableButtons();
        }
    }

    public void Leaderboard() {
        GCenter.ShowLeaderboard();
    }

    public CanvasGroup xpBar;
    public RectTransform xpBarInitPos;
    public RectTransform xpBarEndPos;
    /// <summary>
    /// Restarts the show timer only when hidden, so repeat calls do not restart the animation.
    /// </summary>
    public void ShowXPBar() {
        if(showXP == false) {
            showXP = true;
            showXPTimer = 0;
        }
    }

    /// <summary>
    /// Sets disapear so Update fades the bar out.
    /// </summary>
    public void HideXPBar() {
        if(showXP == true) {
            showXP = false;
            showXPTimer = 0;
            disapear = true;
        }
    }

    bool showXP;
    bool disapear;
    float showXPTimer;
    /// <summary>
    /// Fade-in time after the 0.5 s delay; hideXPTime is the fade-out time. Update divides
    /// deltaTime by them, so alpha changes at 1/0.14 and 1/0.04 per second.
    /// </summary>
    float showXPTime = 0.14f;
    float hideXPTime = 0.04f;
    float lastToplineY = -1f;

    void Update() {
        // While shown, the bar waits 0.5 s and then fades in over about 0.14 s. Its position is
        // lerped from the start to the end marker by alpha. The timer stops at 0.64 s. If a hide
        // came just before, the bar first fades out for the first 0.04 s.
        if(showXP) {
            if(showXPTimer < showXPTime + 0.5f) {
                showXPTimer += Time.deltaTime;
                if(disapear && showXPTimer >= hideXPTime) {
                    var spd = Time.deltaTime / (hideXPTime);
                    xpBar.alpha = Mathf.Clamp01(xpBar.alpha - spd);
                    disapear = false;
                }
                if(showXPTimer > 0.5f) {
                    var spd = Time.deltaTime / (showXPTime);
                    xpBar.alpha = Mathf.Clamp01(xpBar.alpha + spd);
                    disapear = false;
                    xpBar.transform.localPosition = Vector3.Lerp(xpBarInitPos.localPosition, xpBarEndPos.localPosition, xpBar.alpha);
                }
                else if(disapear && showXPTimer < hideXPTime) {
                    var spd = Time.deltaTime / hideXPTime;
                    xpBar.alpha = Mathf.Clamp01(xpBar.alpha - spd);
                }
            }
        }
        else {
            // While hidden, alpha drops for 0.04 s after HideXPBar, enough to go from 1 to 0.
            if(showXPTimer < hideXPTime) {
                showXPTimer += Time.deltaTime;
                var spd = Time.deltaTime / (hideXPTime);
                xpBar.alpha = Mathf.Clamp01(xpBar.alpha - spd);
            }
        }
        #region ANDROID BACK BUTTON
        // Back key: during play it opens the pause screen, or backs out of it if open. In the menu
        // it opens the exit popup, or answers No on one already open.
        if(Input.GetKeyUp(KeyCode.Escape)) {
            if(status == GameStatus.playing && !Cooking.instance.pause.gameObject.activeSelf) {
                Cooking.instance.Pause();
            }
            else if(status == GameStatus.playing && Cooking.instance.pause.gameObject.activeSelf) {
                Cooking.instance.pause.Back();
            }
            else {
                if(exitPopupInstance == null) {
                    exitPopupInstance = Instantiate(exitPopup, exitPopupContainer).GetComponent<ExitPopup>();
                }
                else {
                    exitPopupInstance.No();
                }
            }
        }
        #endregion ANDROID BACK BUTTON
        #region SAVECENTRAL REFRESH
        // Save merges raised by SaveCentral.onMerge are applied only in the menu. A merge during
        // play waits until EnterMain sets status to main. Options, quests, coins, scenario, skins
        // and upgrades are then reloaded from the merged data.
        if(refreshed && status == GameStatus.main) {
            refreshed = false;
            Options.RefreshOptionsStatic();
            QuestController.SetNewStartTimeAndCheckIfMustUpdateQuests();
            QuestController.instance.LoadQuests();
            QuestController.instance.RefreshAchievementsPanel(true);
            coinsController.Initialize("InGameInterface", 20);
            ChangeScenario(GeneralStats.actualScenario.content);
            SkinsController.instance.Initialize();
            MainMenuController.instance.RefreshLocked();
            UpgradesPanelController.instance.Refresh();
        }
        #endregion SAVECENTRAL REFRESH
        // While packBAvailable is set, the store button pulses between 0.9 and 1.1 scale.
        // PingPong(t * 2, 1) completes one cycle each second.
        storeButton.transform.localScale = Vector3.one * (GeneralStats.packBAvailable.content ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1)) : 1f);
        #region CAMERABUMP TEXTS POSITION REFRESH
        // Only recalculated when the anchor moved. Scale is aspect ratio over 9:16, clamped to
        // [32/39, 1], times orthographic size / 4.1. Example: 1080x1920 gives 1. 1080x2400 gives
        // 0.8, clamped to 32/39 (about 0.82).
        if(interfaceOrderObject.transform.position != interfaceOrderPosition.transform.position) {
            interfaceOrderObject.transform.position = interfaceOrderPosition.transform.position;
            interfaceOrderObject.transform.localScale = Vector2.one * Mathf.Clamp((float) Screen.width / (float) Screen.height / (9f / 16f), 32f / 39f, 1f) * Camera.main.orthographicSize / 4.1f;
        }
        #endregion CAMERABUMP TEXTS POSITION REFRESH
        #region SCENARIO COLOR
        // The mask shader's line heights are sent only when the top line's y changes. A move of
        // the bottom line alone is not picked up.
        if(topLine.transform.position.y != lastToplineY) {
            lastToplineY = topLine.transform.position.y;
            harcodeMaskMaterial.SetFloat("_Linetop", topLine.transform.position.y);
            harcodeMaskMaterial.SetFloat("_Linebottom", bottomLine.transform.position.y);
        }
        #endregion SCENARIO COLOR
        #region FIRST TIME (UPDATE)
        if(firstTimePlayButton.activeSelf) {
            firstTimePlayButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2, 1));
        }
        #endregion FIRST TIME (UPDATE)
        #region GAME
        if(status == GameStatus.playing) {
            timeAddedTimer -= Time.deltaTime;
            if(timeAddedTimer < 0) {
                timeAddedText.text = string.Empty;
            }
        }
        #endregion GAME
    }

    /// <summary>
    /// Stops any running veil tween before starting a new one so two do not fight. Locked: the
    /// veils bounce down to y 0 over 0.75 s. Unlocked: they slide up by the first veil's height
    /// over 0.5 s.
    /// </summary>
    public void RefreshLockedPanels() {
        iTween.Stop(lockedPanelVeils[0].gameObject);
        if(panelVeilActive) {
            TweenLockedPanelsVeil(lockedPanelVeils[0].anchoredPosition.y, 0, 0.75f, iTween.EaseType.easeOutBounce);
        }
        else {
            TweenLockedPanelsVeil(lockedPanelVeils[0].anchoredPosition.y, -lockedPanelVeils[0].rect.height, 0.5f, iTween.EaseType.easeInOutCubic);
        }
    }

    public void Achievements() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        QuestController.instance.RefreshAchievementsPanel(true);
        iTween.Stop(gameObject);
        // Slides the strip to the negated local x of the target panel, which brings that panel to
        // the strip's origin.
        TweenPanelsContainer(panelsContainer.transform.localPosition.x, -achievementsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        activePanel = 2;
        // The achievements list opens at the top, with its scroll momentum cleared.
        achievementsScroller.localPosition = new Vector3(achievementsScroller.localPosition.x, 0, achievementsScroller.localPosition.z);
        achievementsScrollRect.velocity = Vector2.zero;
        RefreshNotified();
    }

    public void RefreshTexts() {
        MainMenuController.instance.EnableButtons();
        SkinsController.instance.RefreshPanelsText();
        QuestController.instance.RefreshCoinTexts();
        UpgradesPanelController.instance.RefreshTexts();
    }

    /// <summary>
    /// Quest animations are prepared first. When another panel is shown, they run after the slide,
    /// through the DoAnims oncomplete callback. When quests are already shown, they run at once.
    /// </summary>
    public void Quests(bool avoidSound = false) {
        if(!avoidSound) MelvovexAudio.WEvent("button", 0, 1, 1);
        iTween.Stop(gameObject);
        QuestController.instance.PrepareAnim();
        if(activePanel != 0) {
            TweenPanelsContainer(panelsContainer.transform.localPosition.x, -questsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic, "DoAnims");
        }
        else {
            DoAnims();
        }
        activePanel = 0;
        RefreshNotified();
    }

    public void DoAnims() {
        QuestController.instance.DoAnim();
    }

    public void Skins() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        iTween.Stop(gameObject);
        activePanel = -2;
        // Skins sets activePanel to -2 and slides to the panel referenced by upgradesPanel.
        TweenPanelsContainer(panelsContainer.transform.localPosition.x, -upgradesPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        RefreshNotified();
    }

    public void Upgrades() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        iTween.Stop(gameObject);
        activePanel = 1;
        // Upgrades slides to the panel referenced by newUpgradesPanel.
        TweenPanelsContainer(panelsContainer.transform.localPosition.x, -newUpgradesPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        RefreshNotified();
    }

    public void Chefs() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        iTween.Stop(gameObject);
        activePanel = -1;
        TweenPanelsContainer(panelsContainer.transform.localPosition.x, -chefsPanel.transform.localPosition.x, 0.2f, iTween.EaseType.easeInOutCubic);
        RefreshNotified();
    }



    public void Store() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        MelvovexAudio.WEvent("popup", 0, 1, 1);
        // Both popups are activated before their set-up call.
        store.gameObject.SetActive(true);
        store.Initialize();
    }

    public void OptionsMenu() {
        MelvovexAudio.WEvent("button", 0, 1, 1);
        MelvovexAudio.WEvent("popup", 0, 1, 1);
        optionsMenu.gameObject.SetActive(true);
        optionsMenu.UpdateOptionsBoard();
    }



    void SetPanelContainerAnchoredPosition(float xPos) {
        panelsContainer.anchoredPosition = new Vector2(xPos, panelsContainer.anchoredPosition.y);
    }

    /// <summary>
    /// Every veil gets the same y; only the first one hosts the tween that drives them.
    /// </summary>
    void SetLockedPanelsVeilAnchoredPosition(float yPos) {
        for(int i = 0; i < lockedPanelVeils.Length; i++) {
            lockedPanelVeils[i].anchoredPosition = new Vector3(lockedPanelVeils[i].anchoredPosition.x, yPos, 0);
        }
    }

    /// <summary>
    /// iTween reports each value through onupdate. Without an onEnd name, the complete message goes
    /// to the empty Null method.
    /// </summary>
    void TweenPanelsContainer(float from, float to, float time, iTween.EaseType easeType, string onEnd = null) {
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "easeType", easeType, "time", time, "onupdate", (Action<float>) ((x) => { SetPanelContainerAnchoredPosition(x); }), "oncomplete", onEnd != null ? onEnd : "Null"));
    }

    void TweenLockedPanelsVeil(float from, float to, float time, iTween.EaseType easeType) {
        iTween.ValueTo(lockedPanelVeils[0].gameObject, iTween.Hash("from", from, "to", to, "easeType", easeType, "time", time, "onupdate", (Action<float>) ((y) => { SetLockedPanelsVeilAnchoredPosition(y); })));
    }

    /// <summary>
    /// No-op target for tweens that need no completion callback.
    /// </summary>
    public void Null() { }

    long rTime = 0;
    /// <summary>
    /// Losing focus records the time. On return, once the event system is active, an absence over
    /// 150 seconds re-checks through Octahedron.CheckUnlocks. A shorter one only runs the local
    /// CheckUnlocks.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        if(focus && eventSystem.activeSelf) {
            if(Hedron.Tools.NowSeconds() - rTime > 150) {
                Octahedron.CheckUnlocks(CheckUnlocks);
            }
            else {
                CheckUnlocks();
            }
        }
        else {
            rTime = Hedron.Tools.NowSeconds();
        }
    }

    /// <summary>
    /// Grants skins 41, 40 and 42 when their GeneralStats flags are set. Each is guarded by its
    /// unlocked flag, so repeat calls do nothing more. When the matching popup is open, its new
    /// flag is cleared and the popup's callback runs.
    /// </summary>
    public void CheckUnlocks() {
        if(GeneralStats.wasHopInstalled.content && !GeneralStats.skinsUnlocked.prefs[41].content) {
            GeneralStats.skinsUnlocked.prefs[41].SetValue(true, false);
            GeneralStats.newSkinsUnlocked.prefs[41].SetValue(true, false);
            StaticAnalytics.Got("Skins", "" + 41, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Hop", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();
            if(SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 41) {
                GeneralStats.newSkinsUnlocked.prefs[41].SetValue(false, false);
                SkinsController.instance.popup.HopCallback();
            }
        }

        if(GeneralStats.wasSailorInstalled.content && !GeneralStats.skinsUnlocked.prefs[40].content) {
            GeneralStats.skinsUnlocked.prefs[40].SetValue(true, false);
            GeneralStats.newSkinsUnlocked.prefs[40].SetValue(true, false);
            StaticAnalytics.Got("Skins", "" + 40, GeneralStats.TotalOrders());
            StaticAnalytics.Milestones("Sailor", GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();
            if(SkinsController.instance.popup.gameObject.activeSelf && SkinsController.instance.popup.GetActualSkin() == 40) {
                GeneralStats.newSkinsUnlocked.prefs[40].SetValue(false, false);
                SkinsController.instance.popup.SailorCallback();
            }
        }

        if(GeneralStats.wasRateMade.content && !GeneralStats.skinsUnlocked.prefs[42].content) {
            GeneralStats.skinsUnlocked.prefs[42].SetValue(true, false);
            GeneralStats.newSkinsUnlocked.prefs[42].SetValue(true, false);
            StaticAnalytics.Milestones("Rated", GeneralStats.TotalOrders());
            StaticAnalytics.Got("Skins", "" + 42, GeneralStats.TotalOrders());
            QuestController.instance.EvaluateAchievements();
            QuestController.instance.RefreshAchievementsPanel(true);
            SkinsController.instance.RefreshPanels();
            instance.RefreshNotified();
            if(SkinsController.instance.rateUsPopup.gameObject.activeSelf) {
                GeneralStats.newSkinsUnlocked.prefs[42].SetValue(false, false);
                SkinsController.instance.rateUsPopup.Callback();
            }
        }
    }

    bool animDone = false;
    /// <summary>
    /// animDone lets the main menu intro play only once, however many times this is called.
    /// </summary>
    public void StartAnim() {
        if(!animDone) {
            animDone = true;
            MainMenuController.instance.StartAnim();
        }
    }
}
