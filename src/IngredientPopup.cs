using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup of a level reward in the round's summary: a new burger ingredient, extra or shake.
/// Closing it hands on to the summary, which plays its next step.
/// </summary>
public class IngredientPopup : MonoBehaviour {
	public GameObject popup;
	public Text topText;
	public Text nameText;
	public Image icon;
	/// <summary>Indexed by ingredient id - 2 (7): egg, cheese, lettuce, bacon, tomato, meat, onion.</summary>
	public Sprite[] ingredientSprites;
	/// <summary>Indexed by extra (3): nuggets, potatoes, muffins.</summary>
	public Sprite[] extraSprites;
	public ShakeIcon shakeIcon;

	/// <summary>Each ingredient's name table by ingredient id - 2; every table has one entry per restaurant.</summary>
	static readonly string[] ingredientTables = { "burguer_ingredients_egg", "burguer_ingredients_cheese", "burguer_ingredients_lettuce", "burguer_ingredients_bacon", "burguer_ingredients_tomato", "burguer_ingredients_meat", "burguer_ingredients_onion" };
	static readonly string[] extraTables = { "extras_nuggets", "extras_potatoes", "extras_muffins" };

	/// <summary>
	/// ingredient is the burger ingredient id: 2 egg, 3 cheese, 4 lettuce, 5 bacon, 6 tomato, 7 meat,
	/// 8 onion. Names differ by restaurant, so zone picks the entry.
	/// </summary>
	public void PreparePopupForIngredient(int ingredient, int zone = 0){
		ShowIcon (ingredientSprites [ingredient - 2]);
		Open (0, Localization.GetText (ingredientTables [ingredient - 2], zone));
	}

	/// <summary>
	/// extra: 0 nuggets, 1 potatoes, 2 muffins.
	/// </summary>
	public void PreparePopupForExtra(int extra, int zone){
		ShowIcon (extraSprites [extra]);
		Open (1, Localization.GetText (extraTables [extra], zone));
	}

	/// <summary>
	/// index is the milestone shake (Cooking.milestonesShake) the colours come from.
	/// </summary>
	public void PreparePopupForShake(int[] shake, bool sirup, bool cream, int index){
		icon.enabled = false;
		shakeIcon.Show (shake, sirup, cream);
		string shakeName = Localization.GetText ("ingredient_popup", 3).Replace ("{x}", Localization.GetText ("shake_flavors", index));
		if (sirup)
			shakeName += " + " + Localization.GetText ("shake_extras", 1);
		if (cream)
			shakeName += " + " + Localization.GetText ("shake_extras", 0);
		Open (2, shakeName);
	}

	private void ShowIcon(Sprite sprite){
		shakeIcon.Hide ();
		icon.sprite = sprite;
		icon.enabled = true;
	}

	/// <summary>
	/// kind picks the title: 0 ingredient, 1 extra, 2 shake.
	/// </summary>
	private void Open(int kind, string itemName){
		topText.text = Localization.GetText ("ingredient_popup", kind);
		nameText.text = itemName;
		if (!popup.activeSelf)
			popup.SetActive (true);
		if (!GameControl.instance.popupCanvas.activeSelf)
			GameControl.instance.popupCanvas.SetActive (true);
	}

	public void Close(){
		WoloAudio.WEvent ("button");
		if (popup.activeSelf)
			popup.SetActive (false);
		GameControl.instance.popupCanvas.SetActive (false);

		ClienchefsGameOverController.instance.ClosedPopup ();
	}
}
