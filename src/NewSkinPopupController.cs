using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Celebrates something new with a cook's figure: a costume won from the quest chest (worn by the
/// current cook) or a cook just unlocked in the round's summary.
/// </summary>
public class NewSkinPopupController : MonoBehaviour {
	public GameObject popup;
	public Transform chefTransform;
	public Text titleText;
	public Text nameText;

	private ChefController chef;
	private bool showingChef;

	/// <summary>
	/// skin is the costume id; it is shown on the cook equipped in the current restaurant.
	/// </summary>
	public void PrepareForSkin(int skin){
		showingChef = false;
		int chefIndex = GeneralStats.GetChef (GeneralStats.actualScenario.content);
		Open (chefIndex, 0);
		SkinsController sc = SkinsController.instance;
		chef.SetSkin (sc.skinsBodiesDictionary [skin], sc.skinsArmsDictionary [skin], sc.skinsBackDictionary [skin], sc.skinsFrontDictionary [skin], sc.isKigurumiDictionary [skin], skin);
	}

	/// <summary>
	/// chefIndex is the cook's global index (restaurant * 4 + slot).
	/// </summary>
	public void PrepareForChef(int chefIndex){
		showingChef = true;
		Open (chefIndex, 1);
	}

	/// <summary>
	/// Builds a fresh figure of that cook (the previous one is destroyed) and opens the popup with the
	/// "new_skin_popup" title: 0 costume, 1 cook.
	/// </summary>
	private void Open(int chefIndex, int title){
		if (!popup.activeSelf)
			popup.SetActive (true);
		if (!GameControl.instance.popupCanvas.activeSelf)
			GameControl.instance.popupCanvas.SetActive (true);

		if (chef != null) {
			Destroy (chef.gameObject);
			chef = null;
		}
		chef = Instantiate<GameObject> (GameControl.instance.characterPrefs [chefIndex]).GetComponent<ChefController> ();
		chef.ActivateFire (false);
		chef.SetLocked (false);
		chef.SetLayer ("PopupSpriteRenderers");
		chef.gameObject.transform.SetParent (chefTransform);
		chef.transform.localPosition = Vector3.zero;
		chef.transform.localScale = Vector3.one;

		titleText.text = Localization.GetText ("new_skin_popup", title);
		nameText.text = GeneralStats.chefs [chefIndex].Name ();
	}

	/// <summary>
	/// Closing a new cook's popup lets the summary show the next cook, or finish.
	/// </summary>
	public void Close(){
		WoloAudio.WEvent ("button");
		if (popup.activeSelf)
			popup.SetActive (false);
		GameControl.instance.popupCanvas.SetActive (false);

		if (showingChef) {
			showingChef = false;
			ClienchefsGameOverController.instance.ClosedChefPopup ();
		}
	}
}
