/*
 * Holds the player's saved data as named prefs, plus the cooks built on top of them. PrefArray
 * makes a fixed row of prefs whose keys are a prefix plus the slot number. GeneralStats holds
 * these prefs and rows as static fields, along with the price and XP tables. Cooks use one global
 * index, restaurant * 4 + slot, which is shared by the chefs array, GetChef and each Chef's keys.
 * UpdateData repairs the equipped cooks so that each restaurant's equipped cook is an unlocked
 * one.
 */
using UnityEngine;

/// <summary>
/// A fixed row of prefs under one key prefix, e.g. one per restaurant or one per skin.
/// </summary>
public class PrefArray<T> where T : Pref
{
	public T[] prefs;

	/// <summary>
	/// create is called once for each index from 0 to length - 1, and its result is stored in that
	/// slot, so each pref's key can carry its index. A length of 0 gives an empty row, and a
	/// negative length throws when the array is made.
	/// </summary>
	public PrefArray(int length, System.Func<int, T> create)
	{
		prefs = new T[length];
		for (int i = 0; i < length; i++) {
			prefs [i] = create (i);
		}
	}
}

/// <summary>
/// The player's saved data. Every value is a pref, so it is read through PlayerPrefs each time.
/// </summary>
public static class GeneralStats
{
	public const int Restaurants = 10;
	public const int Skins = 43;

	public static PrefInt actualScenario = new PrefInt ("actualScenario", Pref.MergeType.Local, 0);
	public static PrefInt coins = new PrefInt ("coins", Pref.MergeType.Local, 0);
	public static PrefInt hardCoins = new PrefInt ("hardCoins", Pref.MergeType.Local, 0);
	public static PrefInt totalCoins = new PrefInt ("totalCoins", Pref.MergeType.Greater, 0);
	public static PrefInt totalHardCoins = new PrefInt ("totalHardCoins", Pref.MergeType.Greater, 0);
	public static PrefInt totalRecord = new PrefInt ("totalRecord", Pref.MergeType.Greater, 0);
	public static PrefInt ordersCompleted = new PrefInt ("ordersCompleted", Pref.MergeType.Greater, 0);
	public static PrefInt claimedChests = new PrefInt ("claimedChests", Pref.MergeType.Greater, 0);
	public static PrefInt questsRestartCycle = new PrefInt ("questsRestartCycle", Pref.MergeType.Local, 0);
	public static PrefInt timeUpgradeLvl = new PrefInt ("timeUpgradeLvl", Pref.MergeType.Greater, 0);
	public static PrefInt tipsUpgradeLvl = new PrefInt ("tipsUpgradeLvl", Pref.MergeType.Greater, 0);
	public static PrefInt gemsUpgradeLvl = new PrefInt ("gemsUpgradeLvl", Pref.MergeType.Greater, 0);

	public static PrefBool chestClaimed = new PrefBool ("chestClaimed", Pref.MergeType.Local, false);
	public static PrefBool dailyShareGemClaimed = new PrefBool ("dailyShareGemClaimed", Pref.MergeType.Local, false);
	public static PrefBool firstGameDone = new PrefBool ("firstGameDone", Pref.MergeType.Greater, false);
	public static PrefBool packBAvailable = new PrefBool ("packBAvailable", Pref.MergeType.Local, false);
	public static PrefBool questsVideoRestartAvailable = new PrefBool ("questsVideoRestartAvailable", Pref.MergeType.Local, true);
	public static PrefBool rateUsShowed = new PrefBool ("rateUsShowed", Pref.MergeType.Local, false);
	public static PrefBool showRateUs = new PrefBool ("showRateUs", Pref.MergeType.Local, true);
	public static PrefBool wasHopInstalled = new PrefBool ("wasHopInstalled", Pref.MergeType.Greater, false);
	public static PrefBool wasSailorInstalled = new PrefBool ("wasSailorInstalled", Pref.MergeType.Greater, false);
	public static PrefBool wasRateMade = new PrefBool ("wasRateMade", Pref.MergeType.Greater, false);

	public static PrefArray<PrefInt> chefsEquipped = new PrefArray<PrefInt> (Restaurants, i => new PrefInt ("chefsEquipped" + i, Pref.MergeType.Local, 0));
	/// <summary>
	/// Each restaurant's key is "skinsEquipped" plus its number, e.g. "skinsEquipped3". Callers
	/// check skin &gt;= 0 before using the value, so the default of -1 is read as no costume.
	/// </summary>
	public static PrefArray<PrefInt> skinsEquipped = new PrefArray<PrefInt> (Restaurants, i => new PrefInt ("skinsEquipped" + i, Pref.MergeType.Local, -1));
	public static PrefArray<PrefInt> zonesActualXP = new PrefArray<PrefInt> (Restaurants, i => new PrefInt ("zonesActualXP" + i, Pref.MergeType.Local, 0));
	public static PrefArray<PrefInt> zonesLevel = new PrefArray<PrefInt> (Restaurants, i => new PrefInt ("zonesLevel" + i, Pref.MergeType.Greater, 0));
	public static PrefArray<PrefBool> firstScenarioGame = new PrefArray<PrefBool> (Restaurants, i => new PrefBool ("firstScenarioGame" + i, Pref.MergeType.Greater, false));
	public static PrefArray<PrefBool> firstScenarioOpen = new PrefArray<PrefBool> (Restaurants, i => new PrefBool ("firstScenarioOpen" + i, Pref.MergeType.Greater, false));
	public static PrefArray<PrefBool> unlockedRestaurants = new PrefArray<PrefBool> (Restaurants, i => new PrefBool ("unlockedRestaurants" + i, Pref.MergeType.Greater, false));
	public static PrefArray<PrefBool> skinsUnlocked = new PrefArray<PrefBool> (Skins, i => new PrefBool ("skinsUnlocked" + i, Pref.MergeType.Greater, false));
	public static PrefArray<PrefBool> newSkinsUnlocked = new PrefArray<PrefBool> (Skins, i => new PrefBool ("newSkinsUnlocked" + i, Pref.MergeType.Local, false));
	// One state per milestone shake (Cooking.milestonesShake); the three plain colours come unlocked.
	public static PrefArray<PrefInt> unlockedShakeState = new PrefArray<PrefInt> (15, i => new PrefInt ("unlockedShakeState" + i, Pref.MergeType.Greater, i < 3 ? 1 : 0));
	// Seven burger ingredients per restaurant, ingredient id - 2 (egg, cheese, lettuce, bacon, tomato, meat, onion);
	// cheese and meat come unlocked.
	public static PrefArray<PrefInt>[] unlockedZoneIngredients = CreateZoneIngredients ();

	public static int[] lvlXP = { 5, 8, 12, 16, 20, 25, 30, 36, 42, 50, 60, 70 };
	/// <summary>
	/// Holds one gem price per restaurant, indexed by restaurant. Restaurant 0 costs nothing, and
	/// the main menu turns the price red when hardCoins is below it.
	/// </summary>
	public static int[] scenarioPrices = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90 };
	public static int[] timeUpgradesPrice = { 0, 500, 1500, 4000, 10000 };
	public static int[] tipsUpgradesPrice = { 0, 400, 1200, 3500, 9000 };
	public static int[] gemsUpgradesPrice = { 0, 800, 2500, 6000, 15000 };

	/// <summary>
	/// Static initializers run in the order they are written, so this runs after the pref fields
	/// above it exist. It builds Restaurants * 4 = 40 cooks.
	/// </summary>
	public static Chef[] chefs = CreateChefs ();

	static PrefArray<PrefInt>[] CreateZoneIngredients ()
	{
		PrefArray<PrefInt>[] zones = new PrefArray<PrefInt>[Restaurants];
		for (int z = 0; z < Restaurants; z++) {
			// zone is a copy of z for this pass, so every key in this row names its own
			// restaurant. For example, zone 2 and j 5 give the key "unlockedZoneIngredients2_5"
			// with a default of 1.
			int zone = z;
			zones [z] = new PrefArray<PrefInt> (7, j => new PrefInt ("unlockedZoneIngredients" + zone + "_" + j, Pref.MergeType.Greater, j == 1 || j == 5 ? 1 : 0));
		}
		return zones;
	}

	static Chef[] CreateChefs ()
	{
		Chef[] all = new Chef[Restaurants * 4];
		for (int i = 0; i < all.Length; i++) {
			all [i] = new Chef (i);
		}
		return all;
	}

	/// <summary>
	/// Coins earned also count toward the lifetime total.
	/// </summary>
	public static void AddCoins (int qty)
	{
		// Only positive amounts also go to the lifetime total. Spending passes a negative qty,
		// which lowers coins but leaves totalCoins as it was.
		coins.Add (qty);
		if (qty > 0)
			totalCoins.Add (qty);
	}

	public static void AddHardCoins (int qty)
	{
		// Follows the same rule as AddCoins: only gains raise totalHardCoins.
		hardCoins.Add (qty);
		if (qty > 0)
			totalHardCoins.Add (qty);
	}

	/// <summary>
	/// Global index of the cook equipped in that restaurant.
	/// </summary>
	public static int GetChef (int scenario)
	{
		// For example, restaurant 2 with slot 3 equipped gives 2 * 4 + 3 = 11. A stored slot
		// outside 0–3 would point at another restaurant's cook or past the end of chefs.
		return scenario * 4 + chefsEquipped.prefs [scenario].content;
	}

	public static int TotalOrders ()
	{
		return ordersCompleted.content;
	}

	/// <summary>
	/// Each restaurant's main cook is always unlocked, and an equipped cook must be an unlocked one.
	/// </summary>
	public static void UpdateData ()
	{
		for (int r = 0; r < Restaurants; r++) {
			if (!chefs [r * 4].Unlocked ())
				chefs [r * 4].Unlock ();
			// If the equipped cook is still locked, equipment falls back to slot 0, the main cook,
			// which Unlocked always reports as unlocked.
			if (!chefs [GetChef (r)].Unlocked ())
				chefsEquipped.prefs [r].SetValue (0, false);
		}
	}
}

/// <summary>
/// One cook. Slot 0 of each restaurant is its main cook; the others unlock once they were served
/// MaxProgress times as clients.
/// </summary>
public class Chef
{
	/// <summary>
	/// Holds the progress each slot needs before its cook unlocks: slot 1 needs 10, slot 2 needs 20
	/// and slot 3 needs 30. Slot 0 is never checked against this table, because main cooks count as
	/// unlocked.
	/// </summary>
	static readonly int[] maxProgressBySlot = { 0, 10, 20, 30 };

	public int index;
	public bool mainChef;
	PrefInt progress;
	PrefBool unlocked;
	PrefBool isNew;

	public Chef (int _index)
	{
		index = _index;
		mainChef = index % 4 == 0;
		// The keys use the global index, e.g. "chefProgress6" for restaurant 1, slot 2, so every
		// cook keeps its own saved values.
		progress = new PrefInt ("chefProgress" + index, Pref.MergeType.Greater, 0);
		unlocked = new PrefBool ("chefUnlocked" + index, Pref.MergeType.Greater, false);
		isNew = new PrefBool ("chefNew" + index, Pref.MergeType.Local, false);
	}

	public string Name ()
	{
		// The name is looked up by global index, so the "chef_names" table needs one entry per
		// cook (40).
		return Localization.GetText ("chef_names", index);
	}

	public int Progress ()
	{
		return progress.content;
	}

	public int MaxProgress ()
	{
		return maxProgressBySlot [index % 4];
	}

	public bool Unlocked ()
	{
		// A cook counts as unlocked in any of three ways: it is a main cook, its flag was set, or
		// its progress reached the threshold. For example, cook 6 with progress 20 is unlocked
		// even though its flag is false.
		return mainChef || unlocked.content || progress.content >= MaxProgress ();
	}

	public void Unlock ()
	{
		unlocked.SetValue (true, false);
	}

	public void SetNew (bool value)
	{
		isNew.SetValue (value, false);
	}

	public bool NewChef ()
	{
		return isNew.content;
	}

	public void AddProgress (int qty)
	{
		progress.Add (qty);
	}
}
