using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The upgrades panel. Each array holds one entry per upgrade, in the order 0 time, 1 tips, 2 gems.
/// An upgrade's level starts at 0 and price[level + 1] is the price of the next one.
/// </summary>
public class UpgradesPanelController : MonoBehaviour {
	public static UpgradesPanelController instance;

	public Text[] nameTexts;
	public Text[] levelTexts;
	public Text[] priceTexts;

	void Awake(){
		instance = this;
	}

	static PrefInt Level(int upgrade){
		switch (upgrade) {
		case 0: return GeneralStats.timeUpgradeLvl;
		case 1: return GeneralStats.tipsUpgradeLvl;
		default: return GeneralStats.gemsUpgradeLvl;
		}
	}

	static int[] Prices(int upgrade){
		switch (upgrade) {
		case 0: return GeneralStats.timeUpgradesPrice;
		case 1: return GeneralStats.tipsUpgradesPrice;
		default: return GeneralStats.gemsUpgradesPrice;
		}
	}

	/// <summary>
	/// The next level's price, or -1 when the upgrade is at its last level.
	/// </summary>
	static int NextPrice(int upgrade){
		int next = Level (upgrade).content + 1;
		return next < Prices (upgrade).Length ? Prices (upgrade) [next] : -1;
	}

	/// <summary>
	/// Shows each upgrade's level (1-based, as the restaurants' levels) and its next price, or "Max".
	/// </summary>
	public void Refresh(){
		for (int i = 0; i < priceTexts.Length; i++) {
			levelTexts [i].text = Localization.GetText ("upgrades_panel", 0) + " " + (Level (i).content + 1);
			int price = NextPrice (i);
			priceTexts [i].text = price >= 0 ? "" + price : Localization.GetText ("upgrades_panel", 1);
		}
		RefreshTexts ();
	}

	/// <summary>
	/// Next prices the coins don't cover turn red.
	/// </summary>
	public void RefreshTexts(){
		for (int i = 0; i < priceTexts.Length; i++) {
			priceTexts [i].color = NextPrice (i) > GeneralStats.coins.content ? Color.red : Color.white;
		}
	}

	/// <summary>
	/// The buy button: pays the next level's price and raises the level, or opens the store when the
	/// coins are short. At the last level it does nothing.
	/// </summary>
	public void Buy(int upgrade){
		int price = NextPrice (upgrade);
		if (price < 0) {
			return;
		}
		if (GeneralStats.coins.content < price) {
			GameControl.instance.Store ();
			return;
		}
		WoloAudio.WEvent ("button");
		GeneralStats.coins.Add (-price);
		Level (upgrade).Add (1);
		GameControl.instance.RefreshCoins ();
		Refresh ();
		GameControl.instance.RefreshNotified ();
	}

	public void RefreshLocalizedTexts(){
		for (int i = 0; i < nameTexts.Length; i++) {
			nameTexts [i].text = Localization.GetText ("upgrades_panel", 2 + i);
		}
		Refresh ();
	}
}
