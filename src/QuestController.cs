/*
 * Runs the three daily quest slots, the achievement list and the quest chest, and keeps their
 * state in persistent prefs. Awake builds the prefs. Initialize fills the easy, medium and hard
 * daily pools and, on first run, starts a period; LoadQuests then draws a template for each slot
 * marked for change and rebuilds its text. At the end of a round EndGame measures the finished
 * orders through CalculateObjective, advances quests and achievements, and redraws the panels.
 * Update runs the progress bar animation and checks once a second whether a new twelve-hour quest
 * period has begun.
 */
using System;
using System.Collections.Generic;
using Hedron;
using UnityEngine;
using UnityEngine.UI;

public class QuestController : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake. The static reset code (SetNewStartTimeAndCheckIfMustUpdateQuests,
    /// ResetQuests) reaches the slots through it, so those calls need Awake to have run first.
    /// </summary>
    public static QuestController instance;
    /// <summary>
    /// The three quest slots. A slot's position is also its difficulty level: slot 0 draws from
    /// easyDailies, 1 from mediumDailies and 2 from hardDailies, and the position also indexes
    /// questsPrize. Each slot holds prefs from CreatePrefs plus fields that LoadQuests rebuilds.
    /// </summary>
    [HideInInspector] public QuestInstance[] activeQuests = new QuestInstance[3];
    /// <summary>
    /// Seconds a slot's bar takes to move from its old to its new progress; Update divides by it,
    /// so it must not be zero.
    /// </summary>
    public float questAnimTime;
    /// <summary>
    /// Set by EvaluateQuests when a slot's progress changed. While it is set, RefreshMissionsPanel
    /// leaves the slot's claim state alone and PrepareAnim rewinds the bar to the old value.
    /// </summary>
    private bool[] questsAnimPrepared = new bool[3];
    /// <summary>
    /// Set by DoAnim for prepared slots. Update animates only slots with this flag, and clears it
    /// together with the prepared flag when the bar arrives.
    /// </summary>
    private bool[] questsAnimOnProgress = new bool[3];
    /// <summary>
    /// Progress still to be shown by the animation; the bar displays progress minus this value, and
    /// Update recomputes it from the total and the timer.
    /// </summary>
    private float[] questsAnimProgress = new float[3];
    /// <summary>
    /// Full progress gain from the last evaluation, e.g. 2 when a slot went from 3 to 5.
    /// </summary>
    private float[] questsAnimProgressTotal = new float[3];
    /// <summary>
    /// Countdown from questAnimTime; only the first animating slot in a frame decreases it, so
    /// slots fill one after another.
    /// </summary>
    private float[] questsAnimTimer = new float[3];
    /// <summary>
    /// One panel per slot; the code indexes positions 0 to 2, so three are needed.
    /// </summary>
    public MissionPanel[] missionPanels;
    /// <summary>
    /// Panels beyond the number of achievements are hidden by RefreshAchievementsPanel.
    /// </summary>
    public AchievementPanel[] achievementPanels;
    /// <summary>
    /// Icons by position for objectives without a shake or restaurant picture; RefreshMissionsPanel
    /// reads positions 0 to 8, so nine are needed.
    /// </summary>
    public Sprite[] auxSprites;
    /// <summary>
    /// Returned by TutorialQuestsAchieved; its count goes into the achievement analytics call.
    /// </summary>
    List<int> questsAcheived = new List<int>();
    public IngredientPopup ingredientPopup;
    /// <summary>
    /// Chest claim button; RefreshMissionsPanel shows it only when all quests are claimed and the
    /// chest is not, and Update pulses it.
    /// </summary>
    public GameObject claimButton;
    /// <summary>
    /// Tab notification; RefreshMissionsPanel sets it from the chest state and Update can force it
    /// on near the reset.
    /// </summary>
    public Image notification;
    public GameObject completeQuestsText;
    public Text resetText;

    /// <summary>
    /// Swapped by RefreshMissionsPanel: the reset panel replaces the quest panel once the chest and
    /// all three quests are claimed.
    /// </summary>
    public GameObject questsPanel, resetPanel;
    /// <summary>
    /// resetTextClaimed shows the bare countdown, and its colour is the normal colour Update gives
    /// resetText when more than an hour is left.
    /// </summary>
    public Text resetQuestsPrice, resetTextClaimed;
    public GameObject hardCoinResetButton, videoResetButton;
    /// <summary>
    /// Background given to a claimed slot's panel.
    /// </summary>
    public Color claimedBackgroundColor;
    public NewSkinPopupController skinPopup;
    public CoinsPopup coinsPopup;
    public Image chestIcon;
    /// <summary>
    /// Evaluated over the fractional part of the elapsed time to rotate the chest icon while its
    /// claim button is shown.
    /// </summary>
    public AnimationCurve chestAnim;

    /// <summary>
    /// True while a slot is complete but unclaimed; RefresMissionPanelState sets it and Update uses
    /// it to pulse that slot's claim button.
    /// </summary>
    bool[] questRdy = new bool[3];

    /// <summary>
    /// Soft-coin prize by slot position, so completing the hard slot pays 100. RefreshMissionsPanel
    /// shows it and MissionButton pays it.
    /// </summary>
    static int[] questsPrize = new int[] { 50, 75, 100 };

    /// <summary>
    /// Seconds since Update last checked for a new quest period; reset to zero once it passes one
    /// second.
    /// </summary>
    private float checkTimer;

    private void Awake()
    {
        // Assigned before CreatePrefs and before any static reset call can reach instance.
        instance = this;
        CreatePrefs();
    }

    /// <summary>
    /// The prefs the quest slots, the templates and the achievements hold, under stable keys; an
    /// achievement's pos is its place in the list as declared, kept across later sorts.
    /// </summary>
    void CreatePrefs()
    {
        // Each slot gets prefs keyed by its slot number, e.g. quest2_progress for the hard slot,
        // with Local merge. An index of -1 means no quest has been drawn yet and makes LoadQuests
        // draw one.
        for (int i = 0; i < activeQuests.Length; i++)
        {
            activeQuests[i] = new QuestInstance();
            activeQuests[i].index = new PrefInt("quest" + i + "_index", Pref.MergeType.Local, -1);
            activeQuests[i].progress = new PrefInt("quest" + i + "_progress", Pref.MergeType.Local, 0);
            activeQuests[i].claimed = new PrefBool("quest" + i + "_claimed", Pref.MergeType.Local, false);
            activeQuests[i].readyToChange = new PrefBool("quest" + i + "_readyToChange", Pref.MergeType.Local, false);
            // extraInfo holds the chosen shake index for Color quests; LoadQuests writes it on
            // every draw.
            activeQuests[i].extraInfo = new PrefInt("quest" + i + "_extraInfo", Pref.MergeType.Local, -1);
            activeQuests[i].questAttempts = new PrefInt("quest" + i + "_attempts", Pref.MergeType.Local, 0);
        }
        // Both template arrays share this loop. The prefix keeps an id in one array from clashing
        // with the same id in the other, while ids within one array must stay distinct because
        // they form the keys. For example, the questsNormal entry with id 2 gets
        // questNormal2_progress.
        foreach (QuestTemplate[] templates in new QuestTemplate[][] { questsNormal, questsTutorial })
        {
            // A reference comparison picks the prefix from the array being walked.
            string prefix = templates == questsNormal ? "questNormal" : "questTutorial";
            foreach (QuestTemplate t in templates)
            {
                t.claimed = new PrefBool(prefix + t.id + "_claimed", Pref.MergeType.Greater, false);
                t.progress = new PrefInt(prefix + t.id + "_progress", Pref.MergeType.Greater, 0);
                t.prize = new PrefInt(prefix + t.id + "_prize", Pref.MergeType.Greater, 0);
                t.questAttempts = new PrefInt(prefix + t.id + "_attempts", Pref.MergeType.Greater, 0);
            }
        }
        // The list is static and outlives this component. The null check makes a second Awake, for
        // instance after a scene reload, keep the prefs and pos already set instead of building
        // new ones and renumbering pos after a sort.
        for (int i = 0; i < achievements.Count; i++)
        {
            if (achievements[i].progression == null)
            {
                achievements[i].pos = i;
                achievements[i].progression = new PrefInt("achievement" + achievements[i].id + "_progression", Pref.MergeType.Greater, 0);
                achievements[i].claimedStatus = new PrefInt("achievement" + achievements[i].id + "_claimed", Pref.MergeType.Greater, 0);
            }
        }
    }

	/// <summary>
	/// Returns the list object itself, not a copy, so callers share it; DoAchievement only reads
	/// its Count.
	/// </summary>
	public List<int> TutorialQuestsAchieved()
    {
        return questsAcheived;
    }

    /// <summary>
    /// Normal quest templates. Arguments are positional: localization pair, objective, qty,
    /// oneRound, level, then optionally id, subquests, tutorialDependence, zone, maxQty and minQty.
    /// For example, the entry with id 12 has qty 1, oneRound true, maxQty 10 and minQty 3, and the
    /// entry with id 2 has tutorialDependence 23.
    /// </summary>
    public QuestTemplate[] questsNormal = new QuestTemplate[]
    {
        new QuestTemplate(
            new Tuple<int,int>(0,-1), // mission 1: burguer with N ingredients
            Objective.Burguer,5,false,0,
            1),

        new QuestTemplate(
            new Tuple<int,int>(1,-1), // mission 2: smoothie
            Objective.Smoothie,5,false,0,
            2,null,23),

        new QuestTemplate(
            new Tuple<int,int>(2,-1), // mission 3: extra
            Objective.Extra,5,false,0,
            3),

        new QuestTemplate(
            new Tuple<int,int>(3,-1), // mission 4: orders
            Objective.Order,5,false,0,
            4),

        new QuestTemplate(
            new Tuple<int,int>(4,-1), // mission 5: shake color filled
            Objective.Color,5,false,0,
            5,null,23),


        new QuestTemplate(
            new Tuple<int,int>(5,1), // chocolate sirup
            Objective.ChocolateSirup,5,false,0,
            7,null,11),

        new QuestTemplate(
            new Tuple<int,int>(7,-1), // mission 4: row combo in the same session
            Objective.Row,3,true,0,
            9,null,-1,-1,20),

        new QuestTemplate(
            new Tuple<int,int>(8,-1), // mission 5: on fire count
            Objective.OnFireCount,5,false,0,
            10),

        new QuestTemplate(
            new Tuple<int,int>(5,0), // cream topping
            Objective.CreamTopping,5,false,0,
            11,null,23),

        new QuestTemplate(    // new quests
            new Tuple<int,int>(9,-1), // mission 5: on fire client
            Objective.OnFireClients,1,true,0,
            12,null,-1,-1,10,3),

        new QuestTemplate(
            new Tuple<int,int>(18,-1), // mission 6: tips
            Objective.Tips,50,false,0,
            13),

        new QuestTemplate(
            new Tuple<int,int>(19,-1), // mission 7: tips Gems
            Objective.HardTips,3,false,0,
            14)
    };

    /// <summary>
    /// Tutorial quest templates in the same positional form. Most carry a zone after
    /// tutorialDependence; for example, id 24 is a Tomato template with zone 1. Entries for one
    /// objective share the localization pair and differ only in id and zone, and
    /// GetTutorialQuestWithID finds them by id.
    /// </summary>
    public QuestTemplate[] questsTutorial = new QuestTemplate[]
    {

        new QuestTemplate(
            new Tuple<int,int>(20,1), // vegetarian restaurant
            Objective.RestaurantVeggie,1,false,0,
            52,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(20,2), // japanese restaurant
            Objective.RestaurantJapanese,1,false,0,
            53,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(20,3), // mexican restaurant
            Objective.RestaurantMexican,1,false,0,
            54,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(20,4), // spanish restaurant
            Objective.RestaurantSpanish,1,false,0,
            55,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(20,5), // artic restaurant
            Objective.RestaurantArtic,1,false,0,
            57,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(20,6), // jungle restaurant
            Objective.RestaurantJungle,1,false,0,
            65,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(20,7), // chinese restaurant
            Objective.RestaurantChinese,1,false,0,
            73,null,-1,7),

        new QuestTemplate(
            new Tuple<int,int>(20,8), // german restaurant
            Objective.RestaurantGerman,1,false,0,
            81,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(20,9), // unicorn restaurant
            Objective.RestaurantUnicorn,1,false,0,
            89,null,-1,9),

        new QuestTemplate(  // ingredients
            new Tuple<int,int>(10,0), // tomato restaurant
            Objective.Tomato,5,false,0,
            4,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(10,1), // tomato restaurant
            Objective.Tomato,5,false,0,
            24,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(10,2), // tomato restaurant
            Objective.Tomato,5,false,0,
            31,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(10,3), // tomato restaurant
            Objective.Tomato,5,false,0,
            38,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(10,4), // tomato restaurant
            Objective.Tomato,5,false,0,
            45,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(10,5), // tomato restaurant
            Objective.Tomato,5,false,0,
            58,null,-1,5),
        
        new QuestTemplate(
            new Tuple<int,int>(10,6), // tomato restaurant
            Objective.Tomato,5,false,0,
            66,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(10,7), // tomato restaurant
            Objective.Tomato,5,false,0,
            74,null,-1,7),

        new QuestTemplate(
            new Tuple<int,int>(10,8), // tomato restaurant
            Objective.Tomato,5,false,0,
            82,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(10,9), // tomato restaurant
            Objective.Tomato,5,false,0,
            90,null,-1,9),

        /////////////
        new QuestTemplate(
            new Tuple<int,int>(10,0), // letuce restaurant
            Objective.Letuce,5,false,0,
            5,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(10,1), // letuce restaurant
            Objective.Letuce,5,false,0,
            25,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(10,2), // letuce restaurant
            Objective.Letuce,5,false,0,
            32,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(10,3), // letuce restaurant
            Objective.Letuce,5,false,0,
            39,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(10,4), // letuce restaurant
            Objective.Letuce,5,false,0,
            46,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(10,5), // letuce restaurant
            Objective.Letuce,5,false,0,
            59,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(10,6), // letuce restaurant
            Objective.Letuce,5,false,0,
            67,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(10,7), // letuce restaurant
            Objective.Letuce,5,false,0,
            75,null,-1,7),

        new QuestTemplate(
            new Tuple<int,int>(10,8), // letuce restaurant
            Objective.Letuce,5,false,0,
            83,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(10,9), // letuce restaurant
            Objective.Letuce,5,false,0,
            91,null,-1,9),

        new QuestTemplate(
            new Tuple<int,int>(4,3), // orange
            Objective.Orange,5,false,0,
            6),

        new QuestTemplate(
            new Tuple<int,int>(4,4), // green
            Objective.Green,5,false,0,
            7),

        new QuestTemplate(
            new Tuple<int,int>(4,5), // purple
            Objective.Purple,5,false,0,
            8),

        new QuestTemplate(
            new Tuple<int,int>(4,6), // brown
            Objective.Brown,5,false,0,
            9),

        new QuestTemplate(  // ingredients
            new Tuple<int,int>(10,0), // onion restaurant
            Objective.Onion,5,false,0,
            10,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(10,1), // onion restaurant
            Objective.Onion,5,false,0,
            26,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(10,2), // onion restaurant
            Objective.Onion,5,false,0,
            33,null,-1,2),
        
        new QuestTemplate(
            new Tuple<int,int>(10,3), // onion restaurant
            Objective.Onion,5,false,0,
            40,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(10,4), // onion restaurant
            Objective.Onion,5,false,0,
            47,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(10,5), // onion restaurant
            Objective.Onion,5,false,0,
            60,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(10,6), // onion restaurant
            Objective.Onion,5,false,0,
            68,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(10,7), // onion restaurant
            Objective.Onion,5,false,0,
            76,null,-1,7),

        new QuestTemplate(
            new Tuple<int,int>(10,8), // onion restaurant
            Objective.Onion,5,false,0,
            84,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(10,9), // onion restaurant
            Objective.Onion,5,false,0,
            92,null,-1,9),

        new QuestTemplate(  // sirop
            new Tuple<int,int>(5,1), // chocolat restaurant
            Objective.ChocolateSirup,5,false,0,
            11),

        new QuestTemplate(  // ingredients
            new Tuple<int,int>(11,0), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            12,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(11,1), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            27,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(11,2), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            34,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(11,3), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            41,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(11,4), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            48,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(11,5), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            61,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(11,6), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            69,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(11,7), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            77,null,-1,7),

        new QuestTemplate(
            new Tuple<int,int>(11,8), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            85,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(11,9), // nuggets extra restaurant
            Objective.NuggetsExtra,5,false,0,
            93,null,-1,9),

        new QuestTemplate(  // ingredients
            new Tuple<int,int>(10,0), // beacon restaurant
            Objective.Beacon,5,false,0,
            13,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(10,1), // beacon restaurant
            Objective.Beacon,5,false,0,
            28,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(10,2), // beacon restaurant
            Objective.Beacon,5,false,0,
            35,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(10,3), // beacon restaurant
            Objective.Beacon,5,false,0,
            42,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(10,4), // beacon restaurant
            Objective.Beacon,5,false,0,
            49,null,-1,4),
        
        new QuestTemplate(
            new Tuple<int,int>(10,5), // beacon restaurant
            Objective.Beacon,5,false,0,
            62,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(10,6), // beacon restaurant
            Objective.Beacon,5,false,0,
            70,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(10,7), // beacon restaurant
            Objective.Beacon,5,false,0,
            78,null,-1,7),
            
        new QuestTemplate(
            new Tuple<int,int>(10,8), // beacon restaurant
            Objective.Beacon,5,false,0,
            86,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(10,9), // beacon restaurant
            Objective.Beacon,5,false,0,
            94,null,-1,9),

        new QuestTemplate(  // inredients
            new Tuple<int,int>(11,0), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            15,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(11,1), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            29,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(11,2), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            36,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(11,3), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            43,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(11,4), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            50,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(11,5), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            63,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(11,6), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            71,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(11,7), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            79,null,-1,7),

        new QuestTemplate(
            new Tuple<int,int>(11,8), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            87,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(11,9), // extra restaurant
            Objective.MuffinExtra,5,false,0,
            95,null,-1,9),

        new QuestTemplate(  // ingredients
            new Tuple<int,int>(10,0), // egg restaurant
            Objective.Egg,5,false,0,
            16,null,-1,0),

        new QuestTemplate(
            new Tuple<int,int>(10,1), // egg restaurant
            Objective.Egg,5,false,0,
            30,null,-1,1),

        new QuestTemplate(
            new Tuple<int,int>(10,2), // egg restaurant
            Objective.Egg,5,false,0,
            37,null,-1,2),

        new QuestTemplate(
            new Tuple<int,int>(10,3), // egg restaurant
            Objective.Egg,5,false,0,
            44,null,-1,3),

        new QuestTemplate(
            new Tuple<int,int>(10,4), // egg restaurant
            Objective.Egg,5,false,0,
            51,null,-1,4),

        new QuestTemplate(
            new Tuple<int,int>(10,5), // egg restaurant
            Objective.Egg,5,false,0,
            64,null,-1,5),

        new QuestTemplate(
            new Tuple<int,int>(10,6), // egg restaurant
            Objective.Egg,5,false,0,
            72,null,-1,6),

        new QuestTemplate(
            new Tuple<int,int>(10,7), // egg restaurant
            Objective.Egg,5,false,0,
            80,null,-1,7),
            
        new QuestTemplate(
            new Tuple<int,int>(10,8), // egg restaurant
            Objective.Egg,5,false,0,
            88,null,-1,8),

        new QuestTemplate(
            new Tuple<int,int>(10,9), // egg restaurant
            Objective.Egg,5,false,0,
            96,null,-1,9),

        new QuestTemplate(  //sirup
            new Tuple<int,int>(5,0), // cream topping restaurant
            Objective.CreamTopping,5,false,0,
            14),

        new QuestTemplate(  // colors
            new Tuple<int,int>(4,14), // white
            Objective.White,5,false,0,
            56),

        new QuestTemplate(
            new Tuple<int,int>(4,7), // red and white
            Objective.WhiteRed,5,false,0,
            17),
            
        new QuestTemplate(
            new Tuple<int,int>(4,8), // yellow and white
            Objective.WhiteYellow,5,false,0,
            18),

        new QuestTemplate(
            new Tuple<int,int>(4,9), // blue and white
            Objective.WhiteBlue,5,false,0,
            19),

        new QuestTemplate(
            new Tuple<int,int>(4,10), // orange and white
            Objective.WhiteOrange,5,false,0,
            20),

        new QuestTemplate(
            new Tuple<int,int>(4,11), // green and white
            Objective.WhiteGreen,5,false,0,
            21),

        new QuestTemplate(
            new Tuple<int,int>(4,12), // purple and white
            Objective.WhitePurple,5,false,0,
            22),

        new QuestTemplate(
            new Tuple<int,int>(4,13), // brown and white
            Objective.WhiteBrown,5,false,0,
            23)
    };

	/// <summary>
	/// Working value: the start of the current half day in Unix seconds, written by
	/// SetNewStartTimeAndCheckIfMustUpdateQuests and compared with startTime.
	/// </summary>
	static long auxStartTime = 0;

    /// <summary>
    /// Working value: today's local midnight in Unix seconds, compared with start24HTime.
    /// </summary>
    static long aux24HTime;

    /// <summary>
    /// Stored midnight of the last daily period. It holds -1 until the first check writes it, so
    /// the "later than stored" test passes on that first check.
    /// </summary>
    public static PrefLong start24HTime = new PrefLong("start24HTime", Pref.MergeType.Local, -1);

    /// <summary>
    /// Stored start of the current twelve-hour quest period in Unix seconds. A value of -1 marks a
    /// player who never had quests and triggers the first-run branch of Initialize. Update counts
    /// down to this value plus 43200.
    /// </summary>
    public static PrefLong startTime = new PrefLong("startTime", Pref.MergeType.Local, -1);
    /// <summary>
    /// True when the last check began a new day and false otherwise; in this class only
    /// Reset24HBehaviour writes it.
    /// </summary>
    public static bool reset24HBehaviour = false;

    /// <summary>
    /// Shared achievement list. qty holds three tier thresholds, and claimedStatus counts claimed
    /// tiers from 0 to 3. oneRound achievements measure an absolute value, such as a lifetime total
    /// or a count of unlocks, and keep the highest reading; the rest add up per-round counts.
    /// RefreshAchievementsPanel sorts this list in place, so positions change and pos keeps the
    /// declared order.
    /// </summary>
    public static List<Achievement> achievements = new List<Achievement>
    {
        new Achievement(1,
            new Tuple<int, int>(0, -1), // burguer with ingredient
            Objective.Burguer, new int[] { 50, 500, 5000 }, false),

        new Achievement(2,
            new Tuple<int, int>(1, -1), // achievement2: shakes
            Objective.Smoothie, new int[] { 50, 500, 5000 }, false),

        new Achievement(3,
            new Tuple<int, int>(2, -1), // achievement3: extra 
            Objective.Extra, new int[] { 50, 500, 5000 }, false),

        new Achievement(4,
            new Tuple<int, int>(4, 0), // achievement4: red 
            Objective.Red, new int[] { 10, 100, 1000 }, false),

        new Achievement(5,
            new Tuple<int, int>(4, 1), // achievement5: yellow 
            Objective.Yellow, new int[] { 10, 100, 1000 }, false),

        new Achievement(6,
            new Tuple<int, int>(4, 2), // achievement6: blue 
            Objective.Blue, new int[] { 10, 100, 1000 }, false),

        new Achievement(31,
            new Tuple<int, int>(4, 14), // achievement31: white 
            Objective.White, new int[] { 10, 100, 1000 }, false),

        new Achievement(7,
            new Tuple<int, int>(4, 3), // achievement7: orange 
            Objective.Orange, new int[] { 10, 100, 1000 }, false),

        new Achievement(8,
            new Tuple<int, int>(4, 4), // achievement8: green 
            Objective.Green, new int[] { 10, 100, 1000 }, false),


        new Achievement(9,
            new Tuple<int, int>(4, 5), // achievement9: purple 
            Objective.Purple, new int[] { 10, 100, 1000 }, false),

        new Achievement(10,
            new Tuple<int, int>(4, 6), // achievement10: brown 
            Objective.Brown, new int[] { 10, 100, 1000 }, false),

        new Achievement(11,
            new Tuple<int, int>(4, 7), // achievement11: white red
            Objective.WhiteRed, new int[] { 10, 100, 1000 }, false),

        new Achievement(12,
            new Tuple<int, int>(4, 8), // achievement12: white yellow
            Objective.WhiteYellow, new int[] { 10, 100, 1000 }, false),

         new Achievement(13,
            new Tuple<int, int>(4, 9), // achievement13: white blue
            Objective.WhiteBlue, new int[] { 10, 100, 1000 }, false),

         new Achievement(14,
            new Tuple<int, int>(4, 10), // achievement14: white orange
            Objective.WhiteOrange, new int[] { 10, 100, 1000 }, false),

         new Achievement(15,
            new Tuple<int, int>(4, 11), // achievement15: white green
            Objective.WhiteGreen, new int[] { 10, 100, 1000 }, false),

         new Achievement(16,
            new Tuple<int, int>(4, 12), // achievement16: white purple
            Objective.WhitePurple, new int[] { 10, 100, 1000 }, false),

        new Achievement(17,
            new Tuple<int, int>(4, 13), // achievement17: white brown
            Objective.WhiteBrown, new int[] { 10, 100, 1000 }, false),

        new Achievement(18,
            new Tuple<int, int>(5, 1) ,// achievement18: choocolate sirup
            Objective.ChocolateSirup, new int[] { 10, 100, 1000 }, false),

        new Achievement(19,
            new Tuple<int, int>(5, 0), // achievement19: cream topping
            Objective.CreamTopping, new int[] { 10, 100, 1000 }, false),

        new Achievement(23,
           new Tuple<int,int>(12,-1), // achievement23: angry customers
           Objective.AngryCustomers, new int[]{10,100,1000}, false),
        
        new Achievement(25,
           new Tuple<int,int>(14,-1), // achievement25: restaurants
           Objective.Restaurants, new int[]{1,4,9}, true),

        new Achievement(26,
           new Tuple<int,int>(15,-1), // achievement26: soft coins
           Objective.SoftCoins, new int[]{25000,50000,100000}, true),

        new Achievement(27,
           new Tuple<int,int>(16,-1), // achievement27: hard coins
           Objective.HardCoins, new int[]{50,100,250}, true),

        new Achievement(28,
           new Tuple<int,int>(17,-1), // achievement28: orders
           Objective.Order, new int[]{100,1000,10000}, false),

        new Achievement(29,
           new Tuple<int,int>(21,-1), // achievement29: unlocking costumes
           Objective.UnlockCostume, new int[]{1,5,10}, true),

        new Achievement(30,
           new Tuple<int,int>(22,-1), // achievement30: unlock all ingredients
           Objective.UnlockAllIngredients, new int[]{1,4,9}, true)
    };

    /// <summary>
    /// Sort order for the achievement panel. If either achievement has all tiers claimed, or both
    /// or neither have reached their current threshold, order falls back to pos. Otherwise the one
    /// whose current threshold is reached comes first. Example: x at claimedStatus 0 with qty[0] 50
    /// and progression 60, against y with progression 10, returns -1, so x moves up.
    /// </summary>
    static int sl(Achievement x, Achievement y)
    {
        // The claimedStatus check comes first because qty has three entries, and claimedStatus 3
        // would index past them in the tests below.
        if (x.claimedStatus.content > 2 || y.claimedStatus.content > 2) return x.pos >= y.pos ? 1 : -1;

        if (x.qty[x.claimedStatus.content] <= x.progression.content && y.qty[y.claimedStatus.content] <= y.progression.content) return x.pos >= y.pos ? 1 : -1;
        else if (x.qty[x.claimedStatus.content] <= x.progression.content) return -1;
        else if (y.qty[y.claimedStatus.content] <= y.progression.content) return 1;
        else return x.pos >= y.pos ? 1 : -1;
    }

    /// <summary>
    /// Daily pools by difficulty. Initialize builds them when easyDailies is null, and LoadQuests
    /// and GetQuestWithID pick from them by slot level.
    /// </summary>
    public DailyQuestTemplate[] easyDailies;
    public DailyQuestTemplate[] mediumDailies;
    public DailyQuestTemplate[] hardDailies;

    /// <summary>
    /// Daily quest definition. qty is the count a slot must reach, and LoadQuests offers the
    /// template only while dependencePref is null or above 0.
    /// </summary>
    public class DailyQuestTemplate
    {
        public Tuple<int, int> localizationIndex;
        public Objective objective;
        public int qty;
        public bool oneRound;
        public PrefInt dependencePref;
        public PrefBool claimed;

        public DailyQuestTemplate(Tuple<int, int> _localizationIndex, Objective _objective, int _qty, bool _oneRound, PrefInt _dependecePref)
        {
            this.localizationIndex = _localizationIndex;
            this.objective = _objective;
            this.qty = _qty;
            this.oneRound = _oneRound;
            this.dependencePref = _dependecePref;
        }

    }

    /// <summary>
    /// Quest definition for the normal and tutorial arrays. Its Pref fields stay null until
    /// CreatePrefs assigns them by prefix and id, so they must not be read before Awake.
    /// </summary>
    public class QuestTemplate
    {
        public Tuple<int, int> localizationIndex;
        public Objective objective;
        public int qty;
        public bool oneRound;
        public int level;
        public QuestTemplate[] subquests;

        public int id;
        public int tutorialDependence;

        public PrefBool claimed;
        public PrefInt progress;
        public PrefInt prize;
        public PrefInt questAttempts;
        /// <summary>
        /// Defaults for templates built without the optional arguments: no zone, no upper limit and
        /// a lower limit of 0.
        /// </summary>
        public int zone = -1;
        public int maxQty = int.MaxValue;
        public int minQty = 0;

        public QuestTemplate(Tuple<int, int> _localizationIndex, Objective _objective, int _qty, bool _oneRound, int _level, int _id = -1, QuestTemplate[] _subquests = null, int _tutorialDependece = -1, int _zone = -1, int _maxQty = int.MaxValue, int _minQty = 0)
        {
            this.id = _id;
            this.localizationIndex = _localizationIndex;
            this.objective = _objective;
            this.qty = _qty;
            this.oneRound = _oneRound;
            this.level = _level;
            this.subquests = _subquests;
            this.tutorialDependence = _tutorialDependece;
            this.zone = _zone;
            this.maxQty = _maxQty;
            this.minQty = _minQty;
        }
    }

    /// <summary>
    /// One quest slot. The Pref fields persist between sessions; objective, qty, description,
    /// oneRound and level are plain fields that LoadQuests rebuilds from the template that index
    /// points to.
    /// </summary>
    public class QuestInstance
    {
        /// <summary>
        /// Position of the drawn template within its pool, not a template id; -1 means the slot is
        /// empty.
        /// </summary>
        public PrefInt index;
        public Objective objective;
        public int qty;
        public string description;
        public bool oneRound;
        public int level;

        public PrefInt progress;
        public PrefBool claimed;
        public PrefBool readyToChange;
        public PrefInt extraInfo;
        public PrefInt questAttempts;

    }

    /// <summary>
    /// Objective kinds measured by CalculateObjective. All is the wildcard EvaluateQuests uses to
    /// evaluate every slot.
    /// </summary>
    public enum Objective
    {
        Order,
        Burguer,
        Meat,
        Tomato,
        Letuce,
        Cheese,
        Smoothie,
        Red,
        Blue,
        Yellow,
        ChocolateSirup,
        StrawberrySirup,
        CaramelSirup,
        CreamTopping,
        ChocolateTopping,
        BerryTopping,
        PotatoesExtra,
        NuggetsExtra,
        MuffinExtra,
        Row,
        Orange,
        Green,
        Purple,
        Brown,
        Egg,
        Beacon,
        Onion,
        WhiteRed,
        WhiteYellow,
        WhiteBlue,
        WhiteOrange,
        WhiteGreen,
        WhitePurple,
        WhiteBrown,
        OnFireCount,
        OnFireClients,
        Extra,
        FailedOrder,
        Color,
        Restaurants,
        SoftCoins,
        HardCoins,
        Tips,
        HardTips,
        All,
        RestaurantVeggie,
        RestaurantJapanese,
        RestaurantMexican,
        RestaurantSpanish,
        AngryCustomers,
        UnlockCostume,
        UnlockAllIngredients,
        White,
        RestaurantArtic,
        RestaurantJungle,
        RestaurantChinese,
        RestaurantGerman,
        RestaurantUnicorn,
    }

    /// <summary>
    /// Achievement definition. EvaluateAchievements caps progression at the next unreached
    /// threshold, and claimedStatus is the number of tiers DoAchievement has already paid.
    /// </summary>
    public class Achievement
    {
        public Tuple<int, int> localizationIndex;
        public Objective objective;
        public int[] qty;
        public bool oneRound;
        public int id;
        /// <summary>
        /// Position in the list when the prefs were created; used as the stable tie-break in sl.
        /// </summary>
        public int pos;

        public PrefInt progression;
        public PrefInt claimedStatus;

        public Achievement(int _id, Tuple<int, int> _localizationIndex, Objective _objective, int[] _qty, bool _oneRound)
        {
            this.id = _id;
            this.localizationIndex = _localizationIndex;
            this.objective = _objective;
            this.qty = _qty;
            this.oneRound = _oneRound;
        }
    }

    /// <summary>
    /// Builds the daily pools once and then loads the slots; when easyDailies is already set it
    /// does nothing. easyDailies is assigned before any call that can come back here, so the nested
    /// LoadQuests reached through SetNewStartTimeAndCheckIfMustUpdateQuests finds it set and skips
    /// this block.
    /// </summary>
    public void Initialize()
    {
        if (this.easyDailies == null)
        {
            this.easyDailies = new DailyQuestTemplate[3];
            this.easyDailies[0] = new DailyQuestTemplate(
            new Tuple<int, int>(0, -1), //   "Burguer with one ingredient",//
            Objective.Burguer, 25, false, null);

            this.easyDailies[1] = new DailyQuestTemplate(
            new Tuple<int, int>(1, -1), //   "being 5 shakes",//
            Objective.Smoothie, 25, false, null);

            this.easyDailies[2] = new DailyQuestTemplate(
            new Tuple<int, int>(2, -1), //   "To serve something",//
            Objective.Extra, 25, false, null);

            this.mediumDailies = new DailyQuestTemplate[3];
            this.mediumDailies[0] = new DailyQuestTemplate(
            new Tuple<int, int>(4, -1), //   "5 shakes with X colors completes",//
            Objective.Color, 10, false, null);

            // The cream and chocolate templates are gated on the shake unlock prefs at positions
            // 12 and 13; LoadQuests leaves them out while those prefs are 0.
            this.mediumDailies[1] = new DailyQuestTemplate(
            new Tuple<int, int>(5, 0), //   "With cream, please"
            Objective.CreamTopping, 10, false, GeneralStats.unlockedShakeState.prefs[12]);

            this.mediumDailies[2] = new DailyQuestTemplate(
            new Tuple<int, int>(5, 1), //   "Completes",//
            Objective.ChocolateSirup, 10, false, GeneralStats.unlockedShakeState.prefs[13]);

            this.hardDailies = new DailyQuestTemplate[2];
            this.hardDailies[0] = new DailyQuestTemplate(
            new Tuple<int, int>(3, -1), //   "A row of 5 perfect orders",//
            Objective.Order, 50, false, null);

            this.hardDailies[1] = new DailyQuestTemplate(
            new Tuple<int, int>(18, -1), //   "Get 1000 coins with tips",//
            Objective.Tips, 1000, false, null);

            // First run, while startTime still holds -1. Every slot is marked for change with
            // index -1, and the reset counters start over before the period start is written.
            if (QuestController.startTime.content < 0)
            {
                this.ResetQuests();
                for (int i = 0; i < this.activeQuests.Length; i++)
                {
                    instance.activeQuests[i].index.SetValue(-1);
                }
                // A questsRestartCycle of 0 puts the paid reset back at its lowest price, 10.
                GeneralStats.questsRestartCycle.SetValue(0);
                GeneralStats.questsVideoRestartAvailable.SetValue(true);
                GeneralStats.rateUsShowed.SetValue(false);

                // With startTime at -1, any current half-day start is later, so this call resets
                // and loads the quests.
                SetNewStartTimeAndCheckIfMustUpdateQuests(false);
            }

            // On later launches this only rebuilds the slots' text and draws any slot still marked
            // for change.
            this.LoadQuests();
        }
    }

    /// <summary>
    /// Adds the last round's results to each slot that matches quest, or to every slot for
    /// Objective.All. Complete or claimed slots are not measured, so their milestones stay 0 and
    /// their progress does not move. totalcoins and totalGems feed only the Tips and HardTips
    /// objectives. The slots' objective and qty come from LoadQuests, which must have run.
    /// </summary>
    public void EvaluateQuests(int totalcoins, int totalGems, Objective quest = Objective.All)
    {
        for (int i = 0; i < this.activeQuests.Length; i++)
        {
            if (quest == Objective.All || this.activeQuests[i].objective == quest)
            {
                // Animation state is reset for every matching slot, including ones that end up
                // unchanged, so an animation prepared in an earlier round cannot replay.
                questsAnimPrepared[i] = false;
                questsAnimOnProgress[i] = false;
                questsAnimTimer[i] = questAnimTime;
                int otherMilestones = 0;
                if (!this.activeQuests[i].claimed.content && this.activeQuests[i].progress.content < this.activeQuests[i].qty)
                {
                    otherMilestones = CalculateObjective(activeQuests[i].objective, this.activeQuests[i].extraInfo.content, totalcoins, totalGems);
                }

                // Attempts count every round played while the slot was still open, whether or not
                // it completed then; MissionButton sends the count to analytics on claim.
                if (!this.activeQuests[i].claimed.content && this.activeQuests[i].progress.content < this.activeQuests[i].qty)
                {
                    this.activeQuests[i].questAttempts.Add(1);
                }

                DailyQuestTemplate template = GetQuestWithID(this.activeQuests[i].index.content, this.activeQuests[i].level);


                // A oneRound slot gains nothing unless this round alone reached qty. With qty 5, a
                // round scoring 4 adds nothing and a round scoring 5 completes the slot.
                if (this.activeQuests[i].oneRound && otherMilestones < this.activeQuests[i].qty)
                {
                    continue;
                }
                else
                {
                    int oldProgress = this.activeQuests[i].progress.content;
                    // Progress is clamped to qty: at 3 of 5 with 4 new milestones it becomes 5,
                    // not 7.
                    this.activeQuests[i].progress.SetValue(
						Mathf.Min (this.activeQuests [i].progress.content + otherMilestones, this.activeQuests [i].qty));
					
					// True only on the round that crosses qty, so completion is reported once per
					// quest.
					if (oldProgress < this.activeQuests[i].qty && this.activeQuests[i].progress.content >= this.activeQuests[i].qty)
					{
						StaticAnalytics.NQuest (this.activeQuests [i].objective.ToString (), i, "Completed");

						// Quest Chest
						if (this.activeQuests[0].progress.content >= this.activeQuests[0].qty && 
						    this.activeQuests[1].progress.content >= this.activeQuests[1].qty &&
						    this.activeQuests[2].progress.content >= this.activeQuests[2].qty)
						{
							// Reported when this slot's completion leaves all three slots at or
							// above qty.
							StaticAnalytics.NQuestChest ("Completed");
						}
					}
                    // A non-zero change prepares the bar animation. The delta is stored as both
                    // the remaining and the total amount, so Update starts the bar at the old
                    // value.
                    if (oldProgress != this.activeQuests[i].progress.content)
                    {
                        questsAnimPrepared[i] = true;
                        questsAnimProgress[i] = this.activeQuests[i].progress.content - oldProgress;
                        questsAnimProgressTotal[i] = this.activeQuests[i].progress.content - oldProgress;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the last round's results to each achievement and moves it toward its next tier. tier
    /// counts the thresholds already reached, so qty[tier] is the next one and progress is capped
    /// there. Example: qty {50, 500, 5000}, progression 48 and 10 new milestones give tier 0 and
    /// progression 50; the next evaluation has tier 1 and caps at 500.
    /// </summary>
    public void EvaluateAchievements()
    {
        for (int i = 0; i < achievements.Count; i++)
        {
            int otherMilestones = 0;
            // qty[2] is the last threshold; once progression reaches it, otherMilestones stays 0
            // and nothing is measured.
            if (achievements[i].qty[2] > achievements[i].progression.content)
            {
                otherMilestones = CalculateObjective(achievements[i].objective);
            }

            // tier is taken before the oneRound update below, so for those achievements it
            // reflects the stored value.
            int tier = 0;
            for (int j = 0; j < achievements[i].qty.Length; j++)
            {
                if (achievements[i].progression.content >= achievements[i].qty[j]) tier++;
            }

            // oneRound achievements store the measured absolute value when it is higher; a lower
            // reading never lowers progression.
            if (achievements[i].oneRound && otherMilestones > achievements[i].progression.content)
            {
                achievements[i].progression.SetValue(otherMilestones);
            }


            // tier above 2 means all three thresholds are reached, and qty[tier] would be out of
            // range, so that test runs first. oneRound achievements were already updated above;
            // the accumulating ones then add the round's count up to the next threshold.
            if (tier > 2 || (achievements[i].oneRound && otherMilestones < achievements[i].qty[tier])) continue;

            else if (!achievements[i].oneRound) achievements[i].progression.SetValue(Mathf.Min(achievements[i].progression.content + otherMilestones, achievements[i].qty[tier]));
        }
    }

    /// <summary>
    /// Returns a daily template by pool position and level: 0 easy, 1 medium, 2 hard. Any other
    /// level leaves list null, so callers must pass 0 to 2 and a position inside the pool.
    /// </summary>
    private DailyQuestTemplate GetQuestWithID(int id, int level)
    {
        DailyQuestTemplate[] list = null;
        switch (level)
        {
            case 0: list = easyDailies; break;
            case 1: list = mediumDailies; break;
            case 2: list = hardDailies; break;
        }
        return list[id];
    }

    /// <summary>
    /// Names the localization table whose entry at the template's second index replaces {y} in a
    /// quest description; LoadQuests calls it only when that index is not -1.
    /// </summary>
    public static string GetLocalizationIndex(Objective _objective)
    {
        string localizationIndex = string.Empty;
        switch (_objective)
        {
            case Objective.Beacon:
                localizationIndex = "burguer_ingredients_bacon";
                break;
            case Objective.Cheese:
                localizationIndex = string.Empty;
                break;
            case Objective.Egg:
                localizationIndex = "burguer_ingredients_egg";
                break;
            case Objective.Letuce:
                localizationIndex = "burguer_ingredients_lettuce";
                break;
            case Objective.Meat:
                localizationIndex = string.Empty;
                break;
            case Objective.Onion:
                localizationIndex = "burguer_ingredients_onion"; ;
                break;
            case Objective.Tomato:
                localizationIndex = "burguer_ingredients_tomato";
                break;
            // Every shake colour, the white mixes included, shares one table, read at the
            // template's second index.
            case Objective.Red:
            case Objective.Blue:
            case Objective.Yellow:
            case Objective.Orange:
            case Objective.Green:
            case Objective.Purple:
            case Objective.Brown:
            case Objective.WhiteRed:
            case Objective.WhiteYellow:
            case Objective.WhiteBlue:
            case Objective.WhiteOrange:
            case Objective.WhiteGreen:
            case Objective.WhitePurple:
            case Objective.WhiteBrown:
            case Objective.White:
                localizationIndex = "shake_flavors";
                break;
            case Objective.RestaurantVeggie:
            case Objective.RestaurantJapanese:
            case Objective.RestaurantMexican:
            case Objective.RestaurantSpanish:
            case Objective.RestaurantArtic:
            case Objective.RestaurantJungle:
            case Objective.RestaurantChinese:
            case Objective.RestaurantGerman:
            case Objective.RestaurantUnicorn:
                localizationIndex = "restaurant_names";
                break;
            case Objective.ChocolateSirup:
            case Objective.CreamTopping:
                localizationIndex = "shake_extras"; ;
                break;
            case Objective.NuggetsExtra:
                localizationIndex = "extras_nuggets";
                break;
            case Objective.MuffinExtra:
                localizationIndex = "extras_muffins";
                break;
        }
        return localizationIndex;
    }

    /// <summary>
    /// Draws a template for each slot marked for change, then rebuilds every slot's runtime fields
    /// and redraws the panel. Slots get marked through ResetQuests or by an index of -1. A slot
    /// with neither keeps its template, progress and claim, so calling this after a claim only
    /// refreshes text and panel.
    /// </summary>
    public void LoadQuests()
    {
        this.Initialize();
		// Stays -1 unless a Color template is drawn in this call; extraInfo is read only for Color
		// slots.
		int shakeIndex = -1;
        for (int i = 0; i < this.activeQuests.Length; i++)
        {
            // A negative index covers the first run and readyToChange covers resets. The flag is
            // cleared first, so the slot is redrawn only once.
            if (this.activeQuests[i].index.content < 0 || this.activeQuests[i].readyToChange.content)
            {
                this.activeQuests[i].readyToChange.SetValue(false);
                DailyQuestTemplate newQuest = null;
                DailyQuestTemplate[] pool = null;
                // The slot number picks the pool, which also fixes the slot's level.
                switch (i)
                {
                    case 0: pool = easyDailies; break;
                    case 1: pool = mediumDailies; break;
                    case 2: pool = hardDailies; break;
                }
				List<Tuple<int, DailyQuestTemplate>> candidateQuests = new  List<Tuple<int, DailyQuestTemplate>>(3);
                for (int h = 0; h < pool.Length; h++)
                {
                    // A template is a candidate when it has no gating pref or that pref is above
                    // 0. Each candidate keeps its pool position in Item1 so the slot can store it.
                    // With the pools built in Initialize, every pool has an ungated template, so
                    // the list is never empty.
                    if (pool[h].dependencePref == null || pool[h].dependencePref.content > 0)
                    {
						candidateQuests.Add(new Tuple<int, DailyQuestTemplate>(h, pool[h]));
                    }
                }
                // This draws a candidate position, excluding the position of the previous quest.
                // The exclusion only applies when there is more than one candidate, so a pool with
                // a single eligible quest can repeat it.
                int index = GameControl.GiveMeANumber(0, candidateQuests.Count - 1, new HashSet<int> { candidateQuests.Count > 1 ? candidateQuests.FindIndex(c => c.Item1 == this.activeQuests[i].index.content) : -1 });
				// index is a position in candidateQuests, while the slot stores the pool position
				// from Item1. When the previous quest is no longer among the candidates, FindIndex
				// gives -1 and no position is excluded.
				newQuest = candidateQuests[index].Item2;

                this.activeQuests[i].index.SetValue(candidateQuests[index].Item1);
                // A new draw starts open, with progress and attempts at zero and the claim
                // cleared.
                this.activeQuests[i].progress.SetValue(0);
                this.activeQuests[i].questAttempts.SetValue(0);
                this.activeQuests[i].claimed.SetValue(false);

                // Color quests target one shake chosen from the unlocked ones; integer
                // Random.Range excludes its upper bound, so every list position can be picked.
                if (newQuest.objective == Objective.Color)
                {
                    List<int> unlockedShakes = Cooking.instance.UnlockedShakesIndex();
                    shakeIndex = unlockedShakes[UnityEngine.Random.Range( 0 , unlockedShakes.Count)];
                }

                this.activeQuests[i].extraInfo.SetValue(shakeIndex);

				// Reported once for each slot drawn in this call.
				StaticAnalytics.NQuest (newQuest.objective.ToString (), i, "Assigned");
            }
        }

        // This pass runs for every slot, changed or not, because these fields are not persisted
        // and must be rebuilt after each launch.
        for (int i = 0; i < 3; i++)
        {
            int id = this.activeQuests[i].index.content;
            if (id >= 0)
            {
                DailyQuestTemplate template = GetQuestWithID(id, i);
                // The text comes from the quest table at the first index. When the second index is
                // set, {y} is filled from the objective's table; for example, the CreamTopping
                // template reads shake_extras at position 0.
                string finaldescription = Localization.GetText("quests_achievements_new", template.localizationIndex.Item1);
                if (template.localizationIndex.Item2 != -1)
                {
                    string locIndex = GetLocalizationIndex(template.objective);
                    finaldescription = finaldescription.Replace("{y}", Localization.GetText(locIndex, template.localizationIndex.Item2));
                }
                // level is set to the slot number, which matches the pool the template came from.
                this.activeQuests[i].objective = template.objective;
                this.activeQuests[i].description = finaldescription;
                this.activeQuests[i].oneRound = template.oneRound;
                this.activeQuests[i].level = i;
                this.activeQuests[i].qty = template.qty;
            }
        }
        this.RefreshMissionsPanel();
    }

    /// <summary>
    /// Resets the quests for free after a rewarded ad; nothing happens when no ad is ready. The
    /// first callback runs the reset through PubliCallback, the second raises the veil with a timer
    /// and the third takes the veil down.
    /// </summary>
    public void VideoResestQuestsButton()
    {
		MelvovexAudio.WEvent("button", 0, 1, 1);
        if (Hedron.Publi.ready)
        {
            Hedron.Publi.ShowRewardedAd(
                () => { PubliCallback(); },
                () => { Veil.instance.ActiveVeilWithTimer(5); },
                () => { Veil.instance.DisableVeil(); }
            );
        }
    }

	/// <summary>
	/// Paid reset. The price in hard coins grows by 10 with each paid reset in the current period,
	/// e.g. 10 for the first and 20 for the second. Paying also removes the free video reset for
	/// the period. Without enough hard coins the store opens instead.
	/// </summary>
	public void HardCoinsResetQuestsButton()
    {
		MelvovexAudio.WEvent("button", 0, 1, 1);
        if(GeneralStats.hardCoins.content >= (GeneralStats.questsRestartCycle.content + 1) * 10 )
        {
            GeneralStats.hardCoins.Add(-(GeneralStats.questsRestartCycle.content + 1) * 10);
            GameControl.instance.RefreshHardCoins();
            GeneralStats.questsRestartCycle.Add(1);
            GeneralStats.questsVideoRestartAvailable.SetValue(false);
            // ResetQuests only marks the slots and reopens the chest; LoadQuests must follow to
            // draw the new quests.
            ResetQuests();
            LoadQuests();
        }
        else GameControl.instance.Store();
    }

    /// <summary>
    /// Colours the reset price red when the player cannot afford it, using the same formula as
    /// HardCoinsResetQuestsButton.
    /// </summary>
    public void RefreshCoinTexts()
    {
        resetQuestsPrice.color = GeneralStats.hardCoins.content >= (GeneralStats.questsRestartCycle.content + 1) * 10 ? Color.white : Color.red;
    }

    /// <summary>
    /// Reward path of the video reset. Unlike the paid path, it leaves questsRestartCycle, and so
    /// the next price, unchanged.
    /// </summary>
    public void PubliCallback()
    {
        ResetQuests();

        GeneralStats.questsVideoRestartAvailable.SetValue(false);
        LoadQuests();
    }

    /// <summary>
    /// Checks the clock against the stored periods and resets the quests when a new twelve-hour
    /// period has begun. Quest periods start at local midnight and local noon, both expressed in
    /// Unix seconds, and the day marker starts at local midnight. force skips both comparisons.
    /// Initialize calls it on first run and Update calls it once a second; it works through
    /// instance, so Awake must have run.
    /// </summary>
    public static void SetNewStartTimeAndCheckIfMustUpdateQuests(bool force = false)
    {
        // Hour is never negative, so this picks midnight before noon and noon from noon on.
        if (DateTime.Now.Hour >= 0 && DateTime.Now.Hour < 12)
        {
            auxStartTime = StartTimeInSeconds(0);
        }
        else
        {
            auxStartTime = StartTimeInSeconds(12);
        }

        aux24HTime = StartTimeInSeconds(0);

        // Controlador de las 24h /////////////////
        if (force || (start24HTime.content - aux24HTime) > 86400 || aux24HTime > start24HTime.content)
        {
            // A new day is flagged when today's midnight is later than the stored one, or when the
            // stored one lies more than a day ahead, as after the device clock was set back. In
            // both cases the stored value then moves to today's midnight.
            QuestController.Reset24HBehaviour(true);
            start24HTime.SetValue(aux24HTime);
        }
        else
        {
            QuestController.Reset24HBehaviour(false);
        }

        // A stored start more than twelve hours after the current half-day start also forces a
        // reset, so a stored value ahead of the clock cannot block resets.
        if (QuestController.startTime.content - auxStartTime > 43200)
        {
            force = true; // podría darse el caso que un usuario mas de 24h sin jugar, por lo que 
                          // timeclaim contendría un tiempo mas alto que startTime
                          // y no se daría la condición siguiente.
        }

        // Example: the stored start is today's midnight and it is now 13:00, so auxStartTime is
        // today's noon, which is later, and a new period begins. Along with the quests, the reset
        // price cycle, the video reset, the rate-us flag and the daily share flag start over.
        if (force || auxStartTime > QuestController.startTime.content)
        {
            instance.ResetQuests();
            QuestController.startTime.SetValue(auxStartTime);
            GeneralStats.questsRestartCycle.SetValue(0);
            GeneralStats.questsVideoRestartAvailable.SetValue(true);
            GeneralStats.rateUsShowed.SetValue(false);
            GeneralStats.dailyShareGemClaimed.SetValue(false);

            instance.LoadQuests(); // reiniciar lista quests
        }

    }

    /// <summary>
    /// Marks all three slots for a new draw and makes the chest claimable again. It draws nothing
    /// itself, so LoadQuests must follow.
    /// </summary>
    private void ResetQuests()
    {
        for (int i = 0; i < instance.activeQuests.Length; i++)
        {
            instance.activeQuests[i].readyToChange.SetValue(true);
        }
        GeneralStats.chestClaimed.SetValue(false);
    }

    /// <summary>
    /// Unix seconds of today's date at the given local hour. The DateTime is built with unspecified
    /// kind, which ToUniversalTime treats as local time; for a device at UTC+2 and hours 12, the
    /// result is today at 10:00 UTC.
    /// </summary>
    public static long StartTimeInSeconds(int hours)
    {
        long timeStamp;
        System.DateTime theTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        System.TimeSpan theDateTimeSpan = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, hours, 0, 0).ToUniversalTime() - theTime;
        timeStamp = (long)theDateTimeSpan.TotalSeconds;
        return timeStamp;
    }

    /// <summary>
    /// Writes the static flag; the comparison only skips writing an equal value.
    /// </summary>
    public static void Reset24HBehaviour(bool _doit)
    {
        if (reset24HBehaviour != _doit)
        {
            reset24HBehaviour = _doit;
        }
    }

    /// <summary>
    /// Redraws the three mission panels and the footer from the slots' state. Open slots show
    /// progress, prize and an icon chosen by objective; claimed slots show a full bar and a check.
    /// Slots with a pending animation keep their claim-button state until Update applies it when
    /// the bar arrives.
    /// </summary>
    public void RefreshMissionsPanel()
    {
        bool questsDone = true;
        for (int i = 0; i < 3; i++)
        {
            if (!this.activeQuests[i].claimed.content)
            {
                // Fill is progress over qty, e.g. 3 of 5 gives 0.6; qty comes from LoadQuests.
                missionPanels[i].progressionBar.fillAmount = (float)this.activeQuests[i].progress.content / (float)this.activeQuests[i].qty;
                missionPanels[i].progressionText.text = this.activeQuests[i].progress.content + " / " + this.activeQuests[i].qty;
                missionPanels[i].prizeText.text = questsPrize[i] + "";
                missionPanels[i].background.color = Color.white;
                missionPanels[i].checkIcon.enabled = false;
                // The notification icon marks a slot that is complete but not yet claimed.
                missionPanels[i].notifIcon.enabled = this.activeQuests[i].progress.content >= this.activeQuests[i].qty;

                // Objectives listed with no call here, such as the burger ingredients, get no icon
                // call, and the panel keeps whatever it showed before.
                switch (this.activeQuests[i].objective)
                {
                    case Objective.Order:
                        missionPanels[i].PrepareForAux(auxSprites[0]);
                        break;
                    case Objective.Burguer:
                        missionPanels[i].PrepareForAux(auxSprites[1]);
                        break;
                    case Objective.Meat:
                        break;
                    case Objective.Tomato:
                        break;
                    case Objective.Letuce:
                        break;
                    case Objective.Cheese:
                        break;
                    case Objective.Smoothie:
                        missionPanels[i].PrepareForAux(auxSprites[2]);
                        break;
                    case Objective.Red:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[0]);
                        break;
                    case Objective.White:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[14]);
                        break;
                    case Objective.Blue:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[2]);
                        break;
                    case Objective.Yellow:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[1]);
                        break;
                    case Objective.ChocolateSirup:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[0], true, false);
                        break;
                    case Objective.CreamTopping:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[0], false, true);
                        break;
                    case Objective.PotatoesExtra:
                        break;
                    case Objective.NuggetsExtra:
                        break;
                    case Objective.MuffinExtra:
                        break;
                    case Objective.Row:
                        missionPanels[i].PrepareForAux(auxSprites[3]);
                        break;
                    case Objective.Orange:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[3]);
                        break;
                    case Objective.Green:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[4]);
                        break;
                    case Objective.Purple:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[5]);
                        break;
                    case Objective.Brown:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[6]);
                        break;
                    case Objective.Egg:
                        break;
                    case Objective.Beacon:
                        break;
                    case Objective.Onion:
                        break;
                    case Objective.WhiteRed:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[7]);
                        break;
                    case Objective.WhiteYellow:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[8]);
                        break;
                    case Objective.WhiteBlue:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[9]);
                        break;
                    case Objective.WhiteOrange:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[10]);
                        break;
                    case Objective.WhiteGreen:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[11]);
                        break;
                    case Objective.WhitePurple:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[12]);
                        break;
                    case Objective.WhiteBrown:
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[13]);
                        break;
                    case Objective.OnFireCount:
                        missionPanels[i].PrepareForAux(auxSprites[4]);
                        break;
                    case Objective.OnFireClients:
                        missionPanels[i].PrepareForAux(auxSprites[5]);
                        break;
                    case Objective.Extra:
                        missionPanels[i].PrepareForAux(auxSprites[6]);
                        break;
                    case Objective.Color:
                        // Color slots show the shake chosen at draw time, stored in extraInfo.
                        missionPanels[i].PrepareForShake(Cooking.milestonesShake[this.activeQuests[i].extraInfo.content]);
                        break;
                    case Objective.Tips:
                        missionPanels[i].PrepareForAux(auxSprites[7]);
                        break;
                    case Objective.HardTips:
                        missionPanels[i].PrepareForAux(auxSprites[8]);
                        break;

                    case Objective.RestaurantVeggie:
                        missionPanels[i].PrepareForRestaurant(1);
                        break;
                    case Objective.RestaurantMexican:
                        missionPanels[i].PrepareForRestaurant(3);
                        break;
                    case Objective.RestaurantJapanese:
                        missionPanels[i].PrepareForRestaurant(2);
                        break;
                    case Objective.RestaurantSpanish:
                        missionPanels[i].PrepareForRestaurant(4);
                        break;
                    case Objective.RestaurantArtic:
                        missionPanels[i].PrepareForRestaurant(5);
                        break;
                    case Objective.RestaurantJungle:
                        missionPanels[i].PrepareForRestaurant(6);
                        break;
                    case Objective.RestaurantChinese:
                        missionPanels[i].PrepareForRestaurant(7);
                        break;
                    case Objective.RestaurantGerman:
                        missionPanels[i].PrepareForRestaurant(8);
                        break;
                    case Objective.RestaurantUnicorn:
                        missionPanels[i].PrepareForRestaurant(9);
                        break;
                }
            }
            else
            {
                missionPanels[i].background.color = claimedBackgroundColor;
                missionPanels[i].checkIcon.enabled = true;
                missionPanels[i].progressionBar.fillAmount = 1.0f;
                missionPanels[i].notifIcon.enabled = false;
                missionPanels[i].progressionText.text = this.activeQuests[i].qty + " / " + this.activeQuests[i].qty;
                missionPanels[i].ClearIcon();
            }

            // questsDone stays true only when every slot is both complete and claimed.
            if (this.activeQuests[i].progress.content < this.activeQuests[i].qty || !this.activeQuests[i].claimed.content)
            {
                questsDone = false;
            }
            string colors = string.Empty;
            // Only Color slots still have a {y} here, filled with the chosen shake's name using
            // the same index as the icon; for other slots {y} is removed.
            if (this.activeQuests[i].objective == Objective.Color)
            {
                colors = Localization.GetText("shake_flavors", this.activeQuests[i].extraInfo.content);
            }
            // {x} becomes the slot's qty.
            missionPanels[i].description.text = this.activeQuests[i].description.Replace("{x}", "" + this.activeQuests[i].qty
            )
                .Replace("{y}", colors);

            // Slots waiting for or running an animation are skipped, so their claim button does
            // not appear before the bar fills.
            if (!questsAnimPrepared[i] && !questsAnimOnProgress[i])
            {
                RefresMissionPanelState(i);
            }
        }

        // Footer: once all quests are claimed, the chest claim button and notification show until
        // the chest is claimed; before that the complete-quests text shows.
        if (questsDone)
        {
            if (GeneralStats.chestClaimed.content)
            {
                claimButton.SetActive(false);
                completeQuestsText.SetActive(false);
                resetText.gameObject.SetActive(false);
                notification.enabled = false;
            }
            else
            {
                claimButton.SetActive(true);
                completeQuestsText.SetActive(false);
                resetText.gameObject.SetActive(true);
                notification.enabled = true;
            }
        }
        else
        {
            claimButton.SetActive(false);
            completeQuestsText.SetActive(true);
            resetText.gameObject.SetActive(true);
            notification.enabled = false;
        }

        // With the chest and all quests claimed, nothing is left this period, so the reset panel
        // replaces the quest panel. Its price is 10 times the cycle plus one, and the video button
        // shows only while the free reset is unused and an ad is ready.
        if (GeneralStats.chestClaimed.content && activeQuests[0].claimed.content && activeQuests[1].claimed.content && activeQuests[2].claimed.content)
        {
            resetPanel.SetActive(true);
            questsPanel.SetActive(false);
            RefreshCoinTexts();
            resetQuestsPrice.text = "" + (10 * (GeneralStats.questsRestartCycle.content + 1));
            videoResetButton.SetActive(GeneralStats.questsVideoRestartAvailable.content && Hedron.Publi.ready);
        }
        else
        {
            resetPanel.SetActive(false);
            questsPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Pays the chest once per period, after all three quests are claimed. A skin is tried when
    /// chance is below 0.333 or fewer than three chests were claimed before; otherwise, or when no
    /// locked skin is left, soft or hard coins are paid.
    /// </summary>
    public void ClaimChest()
    {
        if (!GeneralStats.chestClaimed.content && activeQuests[0].claimed.content && activeQuests[1].claimed.content && activeQuests[2].claimed.content)
        {
            StaticAnalytics.NQuestChest("Claimed");

            // The chest is marked claimed before the reward is paid. LoadQuests then redraws the
            // panel, which switches to the reset panel now that everything is claimed.
            GeneralStats.chestClaimed.SetValue(true);
            LoadQuests();
            float chance = UnityEngine.Random.Range(0f, 1f);
            List<int> lockedSkins = new List<int>();
            // Only locked skins with a non-negative price are offered.
            for (int i = 0; i < GeneralStats.skinsUnlocked.prefs.Length; i++)
            {
                if (!GeneralStats.skinsUnlocked.prefs[i].content && SkinsController.instance.skinsPricesDictionary[i] >= 0)
                {
                    lockedSkins.Add(i);
                }
            }
            bool skinGiven = false;
            // The first three chests always try for a skin, whatever chance is.
            if (chance < 0.333 || GeneralStats.claimedChests.content < 3)
            {
                if (lockedSkins.Count > 0)
                {
                    int index = lockedSkins[UnityEngine.Random.Range(0, lockedSkins.Count)];
                    GeneralStats.skinsUnlocked.prefs[index].SetValue(true);
                    GeneralStats.newSkinsUnlocked.prefs[index].SetValue(true);
                    SkinsController.instance.RefreshPanels();
                    GameControl.instance.RefreshNotified();
                    skinPopup.PrepareForSkin(index);
                    MelvovexAudio.WEvent("wee", 0, 1, 1);
                    ConfetiController.instance.Play();
                    // A new skin can complete a costume achievement tier, so achievements are
                    // evaluated and their panel redrawn here.
                    instance.EvaluateAchievements();
                    instance.RefreshAchievementsPanel();
                    GameControl.instance.RefreshNotified();

					StaticAnalytics.Got ("Skins", "" + index, GeneralStats.TotalOrders ());

                    GameControl.instance.RefreshTexts();
                    skinGiven = true;
                }
            }
            if (!skinGiven)
            {
                // chance is reused. With skins still locked, this fallback sees only values from
                // 0.333 up, so values up to 0.666 pay coins and higher values pay hard coins; with
                // no locked skins, values below 0.5 pay coins. Example: chance 0.7 on the fifth
                // chest with skins left pays 3 hard coins.
                if (chance < (lockedSkins.Count > 0 ? 0.666f : 0.5f))
                {
                    coinsPopup.PrepareFor(true, 250);

                    GeneralStats.AddCoins(250);
                    GameControl.instance.coinsController.SoftRefresh();
                }
                else
                {
                    coinsPopup.PrepareFor(false, 3);
                    GeneralStats.AddHardCoins(3);
                    GameControl.instance.coinsController.SoftRefresh();
                }
            }
            // Counted for every claimed chest, whichever reward was given.
            GeneralStats.claimedChests.Add(1);
        }
    }

    /// <summary>
    /// Measures one objective and returns a count. Most cases count orders in
    /// Cooking.instance.GetLastOrders(), which EndGame erases afterwards; the collection and unlock
    /// cases read lifetime stats; Tips and HardTips return the totals passed in. Objectives without
    /// a case, All included, return 0.
    /// </summary>
    int CalculateObjective(Objective _objective, int extraInfo = -1, int totalCoins = 0, int totalGems = 0)
    {
        Objective convertedObjective = _objective;
        // Color quests carry the shake index in extraInfo and are measured as that colour's
        // objective. An index outside 0 to 14 keeps Color, which has no case and yields 0.
        if (convertedObjective == Objective.Color)
        {
            switch (extraInfo)
            {
                case 0: convertedObjective = Objective.Red; break;
                case 1: convertedObjective = Objective.Yellow; break;
                case 2: convertedObjective = Objective.Blue; break;
                case 3: convertedObjective = Objective.Orange; break;
                case 4: convertedObjective = Objective.Green; break;
                case 5: convertedObjective = Objective.Purple; break;
                case 6: convertedObjective = Objective.Brown; break;
                case 7: convertedObjective = Objective.WhiteRed; break;
                case 8: convertedObjective = Objective.WhiteYellow; break;
                case 9: convertedObjective = Objective.WhiteBlue; break;
                case 10: convertedObjective = Objective.WhiteOrange; break;
                case 11: convertedObjective = Objective.WhiteGreen; break;
                case 12: convertedObjective = Objective.WhitePurple; break;
                case 13: convertedObjective = Objective.WhiteBrown; break;
                case 14: convertedObjective = Objective.White; break;
            }
        }

        int result = 0;
        List<Cooking.Order> ordersFinished = Cooking.instance.GetLastOrders();
        switch (convertedObjective)
        {
            // Counts every finished order in the list.
            case Objective.Order:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished) result++;
                }
                break;
            // Counts finished orders with a non-empty burguerSequence.
            case Objective.Burguer:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0) result++;
                }
                break;
            // The ingredient cases count finished orders whose burguerSequence contains the case's
            // value at least once; found stops the scan, so an order with several matching entries
            // counts once. Each case matches its own value, e.g. 4 for Letuce and 6 for Tomato.
            case Objective.Cheese:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 3)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
			case Objective.Letuce:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 4)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
            case Objective.Tomato:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 6)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
            case Objective.Meat:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 7)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
            case Objective.Egg:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 2)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
            case Objective.Beacon:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 5)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
            case Objective.Onion:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].burguerSequence.Count > 0)
                    {
                        bool found = false;
                        for (int j = 0; !found && j < ordersFinished[i].burguerSequence.Count; j++)
                        {
                            if (ordersFinished[i].burguerSequence[j] == 8)
                            {
                                found = true;
                                result++;
                            }
                        }
                    }
                }
                break;
            // Counts finished orders whose color1 is not -1.
            case Objective.Smoothie:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].color1 != -1)
                    {
                        result++;
                    }
                }
                break;
            // The colour cases match the four colour slots as a multiset. ListCompare sorts both
            // lists, so an order with {2, 0, -1, -1} matches the Orange pattern {0, 2, -1, -1}. -1
            // fills unused slots, and the number of -1 entries must match too.
            case Objective.Red:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, -1, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.White:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 3, -1, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.Blue:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 1, -1, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.Yellow:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 2, -1, -1, -1 })) result++;
                    }
                }
                break;
            // The sirup, topping and extra cases count finished orders whose added value equals
            // the case's value exactly.
            case Objective.ChocolateSirup:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].siropeAdded == 0)
                    {
                        result++;
                    }
                }
                break;
            case Objective.StrawberrySirup:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].siropeAdded == 1)
                    {
                        result++;
                    }
                }
                break;
            case Objective.CaramelSirup:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].siropeAdded == 2)
                    {
                        result++;
                    }
                }
                break;
            case Objective.CreamTopping:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].toppingAdded == 0)
                    {
                        result++;
                    }
                }
                break;
            case Objective.ChocolateTopping:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].toppingAdded == 1)
                    {
                        result++;
                    }
                }
                break;
            case Objective.BerryTopping:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].toppingAdded == 2)
                    {
                        result++;
                    }
                }
                break;
            case Objective.PotatoesExtra:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].extraAdded == 1)
                    {
                        result++;
                    }
                }
                break;
            case Objective.NuggetsExtra:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].extraAdded == 0)
                    {
                        result++;
                    }
                }
                break;
            case Objective.MuffinExtra:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].extraAdded == 2)
                    {
                        result++;
                    }
                }
                break;
            // Longest run of consecutive finished orders, where an unfinished order resets the
            // run. Example: finished, finished, unfinished, finished gives 2.
            case Objective.Row:
                int curRow = 0;
                int maxcurRow = 0;
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        curRow++;
                        if (curRow > maxcurRow) maxcurRow = curRow;
                    }
                    else
                    {
                        curRow = 0;
                    }
                }
                result = maxcurRow;
                break;
            case Objective.Orange:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 2, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.Green:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 1, 2, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.Purple:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 1, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.Brown:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 1, 2, -1 })) result++;
                    }
                }
                break;
            case Objective.WhiteOrange:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 2, 3, -1 })) result++;
                    }
                }
                break;
            case Objective.WhiteGreen:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 1, 2, 3, -1 })) result++;
                    }
                }
                break;
            case Objective.WhitePurple:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 1, 3, -1 })) result++;
                    }
                }
                break;
            case Objective.WhiteBrown:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 1, 2, 3 })) result++;
                    }
                }
                break;
            case Objective.WhiteRed:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 0, 3, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.WhiteBlue:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 1, 3, -1, -1 })) result++;
                    }
                }
                break;
            case Objective.WhiteYellow:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished)
                    {
                        List<int> aux = new List<int> { ordersFinished[i].color1, ordersFinished[i].color2, ordersFinished[i].color3, ordersFinished[i].color4 };
                        if (ListCompare(aux, new List<int> { 2, 3, -1, -1 })) result++;
                    }
                }
                break;
            // Counts on-fire streaks, not orders. A finished on-fire order starts a streak only
            // when none is running, and the streak ends at an order that is not on fire or not
            // onFireFinished. Example: two finished on-fire orders with onFireFinished, then an
            // order not on fire, then a finished on-fire order give 2.
            case Objective.OnFireCount:
                bool onFiring = false;
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && !onFiring && ordersFinished[i].onFire)
                    {
                        onFiring = true;
                        result++;
                    }
                    if (!ordersFinished[i].onFireFinished || !ordersFinished[i].onFire)
                    {
                        onFiring = false;
                    }
                }
                break;
            // Longest run of consecutive finished orders with onFireFinished set.
            case Objective.OnFireClients:
                int curOnFire = 0;
                int maxOnFire = 0;
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].onFireFinished)
                    {
                        curOnFire++;
                        if (curOnFire > maxOnFire) maxOnFire = curOnFire;
                    }
                    else
                    {
                        curOnFire = 0;
                    }
                }
                result = maxOnFire;
                break;
            // Any extraAdded of 0 or more counts.
            case Objective.Extra:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].finished && ordersFinished[i].extraAdded >= 0)
                    {
                        result++;
                    }
                }
                break;
            // Unfinished orders whose leftClientTime ran down to 0 or below.
            case Objective.FailedOrder:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (!ordersFinished[i].finished && ordersFinished[i].leftClientTime <= 0)
                    {
                        result++;
                    }
                }
                break;
            // Counts every order, finished or not, whose remaining client time over total client
            // time falls below GameOverUI.angryClientPercent.
            case Objective.AngryCustomers:
                for (int i = 0; i < ordersFinished.Count; i++)
                {
                    if (ordersFinished[i].leftClientTime / ordersFinished[i].totalClientTime < GameOverUI.angryClientPercent)
                    {
                        result++;
                    }
                }
                break;
            // Unlocked restaurants minus one, e.g. three unlocked give 2.
            case Objective.Restaurants:
                for (int i = 0; i < GeneralStats.unlockedRestaurants.prefs.Length; i++)
                {
                    if (GeneralStats.unlockedRestaurants.prefs[i].content) result++;
                }
                result--;
                break;
            // Lifetime totals, not per round; the achievements using them are oneRound and keep
            // the highest value.
            case Objective.SoftCoins:
                result = GeneralStats.totalCoins.content;
                break;
            case Objective.HardCoins:
                result = GeneralStats.totalHardCoins.content;
                break;
            case Objective.Tips:
                result = totalCoins;
                break;
            case Objective.HardTips:
                result = totalGems;
                break;
            // Restaurant cases return 1 once that restaurant's unlock pref is set, which completes
            // a quest with qty 1.
            case Objective.RestaurantVeggie:
                result = GeneralStats.unlockedRestaurants.prefs[1].content ? 1 : 0;
                break;
            case Objective.RestaurantMexican:
                result = GeneralStats.unlockedRestaurants.prefs[3].content ? 1 : 0;
                break;
            case Objective.RestaurantJapanese:
                result = GeneralStats.unlockedRestaurants.prefs[2].content ? 1 : 0;
                break;
            case Objective.RestaurantSpanish:
                result = GeneralStats.unlockedRestaurants.prefs[4].content ? 1 : 0;
                break;
            case Objective.RestaurantArtic:
                result = GeneralStats.unlockedRestaurants.prefs[5].content ? 1 : 0;
                break;
            case Objective.RestaurantJungle:
                result = GeneralStats.unlockedRestaurants.prefs[6].content ? 1 : 0;
                break;
            case Objective.RestaurantChinese:
                result = GeneralStats.unlockedRestaurants.prefs[7].content ? 1 : 0;
                break;
            case Objective.RestaurantGerman:
                result = GeneralStats.unlockedRestaurants.prefs[8].content ? 1 : 0;
                break;
            case Objective.RestaurantUnicorn:
                result = GeneralStats.unlockedRestaurants.prefs[9].content ? 1 : 0;
                break;
            case Objective.UnlockCostume:
                result = 0;
                for (int i = 0; i < GeneralStats.skinsUnlocked.prefs.Length; i++)
                {
                    if (GeneralStats.skinsUnlocked.prefs[i].content) result++;
                }
                break;
            // Counts zones in which exactly 7 ingredient prefs are above 0; a zone with 6 or 8
            // does not count.
            case Objective.UnlockAllIngredients:
                result = 0;
                int[] zones = new int[GeneralStats.unlockedZoneIngredients.Length];
                for (int i = 0; i < GeneralStats.unlockedZoneIngredients.Length; i++)
                {
                    for (int j = 0; j < GeneralStats.unlockedZoneIngredients[i].prefs.Length; j++)
                    {
                        if (GeneralStats.unlockedZoneIngredients[i].prefs[j].content > 0)
                        {
                            zones[i]++;
                        }
                    }
                }
                for (int i = 0; i < zones.Length; i++)
                {
                    if (zones[i] == 7)
                    {
                        result++;
                    }
                }
                break;

        }

        return result;
    }

    /// <summary>
    /// Order-insensitive equality of two lists. Both lists are sorted in place, so the callers'
    /// lists change; CalculateObjective builds fresh lists for every comparison.
    /// </summary>
    public bool ListCompare(List<int> list1, List<int> list2)
    {
        if (list1.Count != list2.Count) return false;

        list1.Sort();
        list2.Sort();

        for (int i = 0; i < list1.Count; i++)
        {
            if (list1[i] != list2[i]) return false;
        }

        return true;
    }

    //// ACHIEVEMENT PANEL ////////////////////////////////

    public int DoAchievement(int id) // do the achievement with [id]
    {
        // Pays the next tier of the achievement with this id once its threshold is reached: 1 hard
        // coin for the first tier, 3 for the second and 5 for the third, then advances
        // claimedStatus. Returns the reward, or 0 while a panel veil is up or nothing can be
        // claimed. The id must exist in achievements.
        if (GameControl.panelVeilActive)
        {
            return 0;
        }
        Achievement auxAchievement = null;
        for (int i = 0; i < achievements.Count; i++)
        {
            if (achievements[i].id == id)
            {
                auxAchievement = achievements[i];
                break;
            }
        }
        // claimedStatus below 3 is tested first because it indexes qty.
        if (auxAchievement.claimedStatus.content < 3 && auxAchievement.qty[auxAchievement.claimedStatus.content] <= auxAchievement.progression.content)
        {
            int reward = 1;
            if (auxAchievement.claimedStatus.content > 1) reward = 5;
            else if (auxAchievement.claimedStatus.content > 0) reward = 3;

			StaticAnalytics.AchievementCompleted (auxAchievement.id, auxAchievement.claimedStatus.content, this.TutorialQuestsAchieved ().Count);
            GeneralStats.AddHardCoins(reward);
            auxAchievement.claimedStatus.Add(1);
            GameControl.instance.RefreshTexts();

            MainMenuController.instance.RefreshLocked();
            return reward;
        }
        return 0;
    }

    /// <summary>
    /// Sorts the shared list with sl, then binds panel i to achievements[i] and hides any extra
    /// panels. Passing false keeps the current order.
    /// </summary>
    public void RefreshAchievementsPanel(bool sorting = true)
    {
        if (sorting) achievements.Sort(sl);
        for (int i = 0; i < achievementPanels.Length; i++)
        {
            if (i < achievements.Count)
            {
                if (!achievementPanels[i].gameObject.activeSelf)
                    achievementPanels[i].gameObject.SetActive(true);

                achievementPanels[i].SetAchievement(achievements[i]);
                achievementPanels[i].Refresh();
            }
            else if (achievementPanels[i].gameObject.activeSelf)
                achievementPanels[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rewinds each visible, prepared slot's bar and text to the value before the last evaluation,
    /// e.g. 3 / 5 when progress went from 3 to 5. DoAnim then lets Update fill it.
    /// </summary>
    internal void PrepareAnim()
    {
        for (int i = 0; i < 3; i++)
        {
            if (missionPanels[i].gameObject.activeSelf)
            {
                if (questsAnimPrepared[i])
                {
                    missionPanels[i].progressionBar.fillAmount = (float)(this.activeQuests[i].progress.content - questsAnimProgress[i]) / (float)this.activeQuests[i].qty;
                    missionPanels[i].progressionText.text = (this.activeQuests[i].progress.content - questsAnimProgress[i]) + " / " + this.activeQuests[i].qty;
                }
            }
        }
    }

    /// <summary>
    /// Sets a slot's claim button and bar for its state, and returns true only when the slot is
    /// complete and unclaimed. Claimed slots hide both the button and the bar.
    /// </summary>
    bool RefresMissionPanelState(int index)
    {
        if (this.activeQuests[index].claimed.content)
        {
            missionPanels[index].claimButton.alpha = 0;
            missionPanels[index].claimButton.interactable = false;
            questRdy[index] = false;
            missionPanels[index].progressionBarObject.SetActive(false);
            return false;
        }
        else if (this.activeQuests[index].progress.content >= this.activeQuests[index].qty && !this.activeQuests[index].claimed.content)
        {
            missionPanels[index].progressionBarObject.SetActive(false);
            missionPanels[index].claimButton.alpha = 1;
            missionPanels[index].claimButton.interactable = true;
            questRdy[index] = true;
            return true;
        }
        else
        {
            missionPanels[index].progressionBarObject.SetActive(true);
            questRdy[index] = false;
            missionPanels[index].claimButton.alpha = 0;
            missionPanels[index].claimButton.interactable = false;
            return false;
        }
    }

    /// <summary>
    /// Starts the animation for prepared slots whose panel is visible; prepared slots on hidden
    /// panels stay prepared.
    /// </summary>
    internal void DoAnim()
    {
        for (int i = 0; i < 3; i++)
        {
            if (missionPanels[i].gameObject.activeSelf)
            {
                if (questsAnimPrepared[i])
                {
                    questsAnimOnProgress[i] = true;
                }
            }
        }
    }

    /// <summary>
    /// Claims a complete slot. It pays that slot's questsPrize, re-evaluates achievements because
    /// the coins can move them, and reloads the quests; the slot keeps its template because it is
    /// not marked for change. Does nothing behind a panel veil, or when the slot is still open or
    /// already claimed.
    /// </summary>
    public void MissionButton(int index)
    {
        if (GameControl.panelVeilActive)
        {
            return;
        }
		MelvovexAudio.WEvent("button", 0, 1, 1);
        if (this.activeQuests[index].progress.content >= this.activeQuests[index].qty && !this.activeQuests[index].claimed.content)
        {
			StaticAnalytics.NQuest (this.activeQuests [index].objective.ToString (), index, "Claimed");
            this.activeQuests[index].claimed.SetValue(true);
            coinsPopup.PrepareFor(true, questsPrize[index]);
            GeneralStats.AddCoins(questsPrize[index]);
            GameControl.instance.RefreshTexts();
            instance.EvaluateAchievements();
            instance.RefreshAchievementsPanel();
			StaticAnalytics.CycleQuestCompleted(""+this.activeQuests[index].index.content, this.activeQuests[index].questAttempts.content, 0);
            LoadQuests();
        }
    }

    public void PreparePopupForTomato()
    {
        ingredientPopup.PreparePopupForIngredient(6);
    }

    /// <summary>
    /// End-of-round entry. Quests and achievements are evaluated before the panels redraw, and the
    /// orders are erased last because CalculateObjective reads them.
    /// </summary>
    public void EndGame(int totalCoins, int totalGems)
    {
        EvaluateQuests(totalCoins, totalGems, Objective.All);
        EvaluateAchievements();
        RefreshMissionsPanel();
        RefreshAchievementsPanel();
        Cooking.instance.EraseOrders();
    }

    /// <summary>
    /// Linear search of questsTutorial by id; returns null when no template has that id.
    /// </summary>
    public QuestTemplate GetTutorialQuestWithID(int id)
    {
        for (int i = 0; i < questsTutorial.Length; i++)
        {
            if (questsTutorial[i].id == id) return questsTutorial[i];
        }
        return null;
    }
    /// <summary>
    /// Shake index of the first open Color slot, or -1 when there is none; complete or claimed
    /// Color slots don't count.
    /// </summary>
    public int ActiveShakeQuest()
    {
        for (int i = 0; i < activeQuests.Length; i++)
        {
            if (activeQuests[i].objective == Objective.Color && !activeQuests[i].claimed.content && activeQuests[i].progress.content < activeQuests[i].qty)
            {
                return activeQuests[i].extraInfo.content;
            }
        }
        return -1;
    }

    /// <summary>
    /// Formats seconds with at most two units: days and hours, hours and minutes, or minutes and
    /// seconds. Example: 90061 gives "1d 1h ", 3700 gives "1h 1m " and 125 gives "2m 5s". Zero or a
    /// negative value gives an empty string.
    /// </summary>
    public static string TimeLeftToString(long timeLeft)
    {
        int days = (int)timeLeft / (3600 * 24);
        int hours = (int)(timeLeft % (3600 * 24)) / 3600;
        int minutes = (int)(timeLeft % 3600) / 60;
        int seconds = (int)timeLeft % 60;

        string timeLeftString = "" + (days > 0 ? days + "d " : string.Empty) + (hours > 0 ? hours + "h " : string.Empty) + (days <= 0 && minutes > 0 ? minutes + "m " : string.Empty) + (days <= 0 && hours <= 0 && seconds > 0 ? seconds + "s" : string.Empty);
        return timeLeftString;
    }

    /// <summary>
    /// Each frame: pulses the buttons, counts down to the end of the quest period, checks once a
    /// second for a new period, and runs the bar animations.
    /// </summary>
    private void Update()
    {
        videoResetButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f));
        claimButton.transform.localScale = Vector3.one * Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f));
        // Time left is the period start plus twelve hours minus now, e.g. 3600 one hour before the
        // reset.
        long timeLeft = (long)Mathf.Ceil((startTime.content + 43200) - Tools.NowSeconds());
        resetText.color = timeLeft < 3600 ? Color.red : resetTextClaimed.color;
        // Under an hour, with the chest unclaimed, the notification is forced on; otherwise it
        // keeps the value RefreshMissionsPanel set.
        notification.enabled = (timeLeft < 3600 && !GeneralStats.chestClaimed.content) ? true : notification.enabled;
        string timeLeftString = TimeLeftToString(timeLeft);
        resetText.text = Localization.GetText("quests_panel", 1) + " " + timeLeftString;
        resetTextClaimed.text = timeLeftString;
        // The chest icon wobbles along chestAnim once per second while the claim button shows, and
        // rests at zero rotation otherwise.
        chestIcon.transform.localEulerAngles = claimButton.activeSelf ? new Vector3(0f, 0f, 1f) * chestAnim.Evaluate(Time.timeSinceLevelLoad % 1f) : Vector3.zero;

        checkTimer += Time.deltaTime;
        if (checkTimer > 1f)
        {
            checkTimer = 0f;
            // Can reset and reload the quests mid-session when the clock passes midnight or noon.
            SetNewStartTimeAndCheckIfMustUpdateQuests(false);
        }

        for (int i = 0; i < 3; i++)
        {
            // Claimable slots pulse like the other buttons; all other slots stay at scale 1.
            missionPanels[i].claimButton.transform.localScale = Vector3.one * (questRdy[i] ? Mathf.Lerp(0.9f, 1.1f, Mathf.PingPong(Time.timeSinceLevelLoad * 2f, 1f)) : 1);
        }
        bool oneQuestAnimating = false;
        for (int i = 0; i < questsAnimOnProgress.Length; i++)
        {
            if (questsAnimOnProgress[i])
            {
                // The bar shows progress minus the amount still to show. With progress 5 and 1.2
                // remaining, the fill is 3.8 of 5 and the text reads "4 / 5" after rounding.
                missionPanels[i].progressionBar.fillAmount = (float)(this.activeQuests[i].progress.content - questsAnimProgress[i]) / (float)this.activeQuests[i].qty;
                missionPanels[i].progressionText.text = Mathf.RoundToInt(this.activeQuests[i].progress.content - questsAnimProgress[i]) + " / " + this.activeQuests[i].qty;

                // The remaining amount shrinks with the timer: total 2, questAnimTime 1 and a
                // timer at 0.5 give 1.
                questsAnimProgress[i] = questsAnimProgressTotal[i] * questsAnimTimer[i] / questAnimTime;

                // Only the first animating slot advances its timer each frame, so later slots wait
                // with their bars at the rewound value.
                if (!oneQuestAnimating && questsAnimOnProgress[i])
                {
                    oneQuestAnimating = true;
                    questsAnimTimer[i] -= Time.deltaTime;
                    // When nothing is left, the bar snaps to the exact value, both flags clear and
                    // the claim state is applied; the sound plays only if the slot has just become
                    // claimable.
                    if (questsAnimProgress[i] <= 0)
                    {
                        missionPanels[i].progressionBar.fillAmount = (float)this.activeQuests[i].progress.content / (float)this.activeQuests[i].qty;
                        missionPanels[i].progressionText.text = Mathf.RoundToInt(this.activeQuests[i].progress.content) + " / " + this.activeQuests[i].qty;
                        questsAnimOnProgress[i] = false;
                        questsAnimPrepared[i] = false;
                        if (RefresMissionPanelState(i))
                        {
                            MelvovexAudio.WEvent("quest_complete", 0, 1, 1);
                        }
                    }
                }
            }
        }
    }
}
