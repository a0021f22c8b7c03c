using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to rate the game; rating grants costume 42. This component sits on the popup's
/// own object, which Prepare and Close turn on and off: GameControl.CheckUnlocks reads that object's
/// state to know whether the popup is open.
/// </summary>
public class RateUsPoupup : MonoBehaviour {
	public Text description;

	public const string storeUrl = "https://play.google.com/store/apps/details?id=com.example.kitchen";

	/// <summary>
	/// Opens the popup. fromGame: asked after a round ("rate_us" entry 0); otherwise opened from the
	/// rate-us costume's card (entry 1). origin names the place that asked, for the log.
	/// </summary>
	public void Prepare(bool fromGame, string origin){
		WoloAudio.WEvent ("popup");
		GeneralStats.rateUsShowed.SetValue (true, false);
		description.text = Localization.GetText ("rate_us", fromGame ? 0 : 1);
		if (!gameObject.activeSelf)
			gameObject.SetActive (true);
		if (!GameControl.instance.popupCanvas.activeSelf)
			GameControl.instance.popupCanvas.SetActive (true);
		Debug.Log ("Rate us asked from " + origin);
	}

	/// <summary>
	/// Opens the store page. The popup stays open: the costume is granted by GameControl.CheckUnlocks
	/// when the player comes back to the game, which then calls Callback. Once rated, the game stops
	/// asking after rounds.
	/// </summary>
	public void Rate(){
		WoloAudio.WEvent ("button");
		GeneralStats.wasRateMade.SetValue (true, false);
		GeneralStats.showRateUs.SetValue (false, false);
		Application.OpenURL (storeUrl);
	}

	public void Close(){
		WoloAudio.WEvent ("button");
		if (gameObject.activeSelf)
			gameObject.SetActive (false);
		GameControl.instance.popupCanvas.SetActive (false);
	}

	/// <summary>
	/// Costume 42 was just granted while the popup is open: equips it on the current cook, closes and
	/// celebrates, as SkinsPopupController's callbacks do.
	/// </summary>
	public void Callback(){
		SkinsController sc = SkinsController.instance;
		GeneralStats.skinsEquipped.prefs [GameControl.instance.chef.index].SetValue (42, false);
		GameControl.instance.chef.SetSkin (sc.skinsBodiesDictionary [42], sc.skinsArmsDictionary [42], sc.skinsBackDictionary [42], sc.skinsFrontDictionary [42], sc.isKigurumiDictionary [42], 42);
		sc.RefreshPanels ();
		Close ();
		ConfetiController.instance.Play ();
		MainMenuController.instance.RefreshLocked ();
		MainMenuController.instance.EnableButtons ();
		GameControl.instance.chef.HappyFace ();
		WoloAudio.WEvent ("wee", 0, 1, 1);
	}
}
