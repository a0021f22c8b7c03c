// Stands in for the game's analytics service (StaticAnalytics): no events leave the machine; each
// call prints one line "[analytics] Method arg1 arg2 ..." when it happens.
using System;
using System.Diagnostics;
using System.Globalization;

public static class StaticAnalytics
{
    static Stopwatch sinceInitialize;

    public static void Initialize()
    {
        sinceInitialize = Stopwatch.StartNew();
        Log(nameof(Initialize));
    }

    /// <summary>Seconds since Initialize (0 before it).</summary>
    public static double GetTime() { return sinceInitialize == null ? 0 : sinceInitialize.Elapsed.TotalSeconds; }

    public static void Got(string category, string item, int totalOrders) { Log(nameof(Got), category, item, totalOrders); }
    public static void Milestones(string milestone, int totalOrders) { Log(nameof(Milestones), milestone, totalOrders); }
    public static void SeenInterstitial(string placement) { Log(nameof(SeenInterstitial), placement); }
    public static void SeenVideo(string placement, int value) { Log(nameof(SeenVideo), placement, value); }
    public static void PressedPlay(int seconds) { Log(nameof(PressedPlay), seconds); }
    public static void CharUnlock(int unlockedCount, int chefIndex) { Log(nameof(CharUnlock), unlockedCount, chefIndex); }
    public static void Share(string what, string id, bool rewarded) { Log(nameof(Share), what, id, rewarded); }
    public static void NQuest(string objective, int slot, string state) { Log(nameof(NQuest), objective, slot, state); }
    public static void NQuestChest(string state) { Log(nameof(NQuestChest), state); }
    public static void AchievementCompleted(int id, int claimedStatus, int tutorialQuestsAchieved) { Log(nameof(AchievementCompleted), id, claimedStatus, tutorialQuestsAchieved); }
    public static void CycleQuestCompleted(string questIndex, int attempts, int extra) { Log(nameof(CycleQuestCompleted), questIndex, attempts, extra); }

    public static void Purchase(string sku, string receiptJson, string currency, string type, int priceCents, string location, string signature)
    {
        Log(nameof(Purchase), sku, receiptJson, currency, type, priceCents, location, signature);
    }

    static void Log(string method, params object[] args)
    {
        string line = "[analytics] " + method;
        foreach (object a in args)
            line += " " + Convert.ToString(a, CultureInfo.InvariantCulture);
        Console.WriteLine(line);
    }
}
