using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store of gem and coin packs and the restaurants pack. Its buy buttons call Purchases; the
/// store's own counters (coinsController) show the bought coins landing.
/// </summary>
public class StoreController : MonoBehaviour {
	public static StoreController instance;

	public CoinsController coinsController;
	/// <summary>One per pack, in Purchases' pack order.</summary>
	public Text[] hardCoinsQty;
	public Text[] hardCoinsPrice;
	public Text[] coinsQty;
	public Text[] coinsPrice;
	public Text scenarioPackPrice;

	void Awake(){
		instance = this;
	}

	void OnEnable(){
		coinsController.Initialize ("Popup", 10);
	}

	/// <summary>
	/// Fills each pack's quantity and the store's price for it (empty while the store has not
	/// answered).
	/// </summary>
	public void Initialize(){
		for (int i = 0; i < hardCoinsQty.Length; i++) {
			hardCoinsQty [i].text = "" + Purchases.hardCoinsQty [i];
			hardCoinsPrice [i].text = Purchases.instance != null ? Purchases.instance.GetHardCoinsPackPrice (i) : string.Empty;
		}
		for (int i = 0; i < coinsQty.Length; i++) {
			coinsQty [i].text = "" + Purchases.softCoinsQty [i];
			coinsPrice [i].text = Purchases.instance != null ? Purchases.instance.GetSoftCoinsPackPrice (i) : string.Empty;
		}
		scenarioPackPrice.text = Purchases.instance != null ? Purchases.instance.GetPrice ("kawaiikitchen.scenariopack") : string.Empty;
	}

	public void Close(){
		WoloAudio.WEvent ("button");
		gameObject.SetActive (false);
		GameControl.instance.RefreshCoins ();
	}
}
