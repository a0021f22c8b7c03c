/*
 * Each of four chef slots registers itself by its index in a shared static array, so RefreshAll
 * can redraw them together. A slot's chef is at scenario * 4 + index in GeneralStats.chefs, so
 * scenario 2, slot 1 reads entry 9. Clicking an unlocked chef equips it for the selected main
 * chef, clicking a locked one opens its progress popup, and every click redraws all slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChefsUI : MonoBehaviour {
	public static ChefsUI[] instances;
	public int index;

	public Text tname;
	public Text qty;

	public Transform characterParent;
	public Image background;
	public Sprite normalBackground;
	public Sprite lockedBackground;
	public Sprite selectedBackground;
	public SpriteRenderer lockIcon;
	public Image heartIcon;
	public Image selectedIcon;
	public GameObject selectButton;
	public Image notified;

	private GameObject chef;
	private int lastScenarioLoaded = -1;

	private void Awake(){
		if (instances == null) {
			// Created by whichever slot wakes first; index must be 0 to 3 or the assignment
			// throws.
			instances = new ChefsUI[4];
		}
		instances [index] = this;
	}

	public static void RefreshAll(int _scenario){
		// Expects all four slots to have woken, since an empty entry would be null here.
		foreach (ChefsUI cui in instances) {
			cui.Refresh (_scenario);
		}

	}

	public void Click(){
		if(!MainMenuController.instance.ReadyBottomPanel())
			return;

		WoloAudio.WEvent ("button");
		int globalIndex = GeneralStats.actualScenario.content * 4 + index;
		// Clears the new badge and stores this slot index as the equipped value for the selected
		// main chef before ChangedChef is told about it.
		if( GeneralStats.chefs[globalIndex].Unlocked()){
				GeneralStats.chefs [globalIndex].SetNew (false);
				GeneralStats.chefsEquipped.prefs[MainMenuController.instance.ActualSelectedChef().index].SetValue (index, false);
				MainMenuController.instance.ChangedChef (MainMenuController.instance.ActualSelectedChef().index);
		}else {
			GameControl.instance.chefPopup.PrepareForSkin (globalIndex);
		}

		RefreshAll (GeneralStats.actualScenario.content);

	}

	public void Refresh(int _scenario){
		int globalIndex = _scenario * 4 + index;
		if (_scenario != lastScenarioLoaded) {			
			// The old model is destroyed before a new one is spawned under characterParent.
			if(chef != null)
				Destroy (chef);
			
			tname.text = GeneralStats.chefs [globalIndex].Name ();
			qty.text = GeneralStats.chefs [globalIndex].Progress ().ToString () + "/" + GeneralStats.chefs [globalIndex].MaxProgress ().ToString ();
			chef = (GameObject)Instantiate (GameControl.instance.characterPrefs [globalIndex]);
			chef.transform.parent = characterParent;
			chef.transform.localScale = Vector3.one;
			chef.transform.localPosition = Vector3.zero;
			ChefController cc = chef.GetComponent<ChefController> ();
			cc.SetLayerSoft ("InGameInterfaceSpriteRenderers");
			cc.ResetExpression ();
			cc.SetLocked (false);
		}

		Chef chefstat = GeneralStats.chefs [globalIndex];
		// There are three looks: selected, unlocked but selectable, and locked. Only the locked
		// look shows the lock, heart and progress count.
		if (chefstat.Unlocked ()) {
			
			if (GeneralStats.chefsEquipped.prefs [GameControl.instance.chef.index].content == index) {
				background.sprite = selectedBackground;
				lockIcon.enabled = false;
				qty.enabled = false;
				heartIcon.enabled = false;
				if (selectButton.activeSelf)
					selectButton.SetActive (false);				
				selectedIcon.enabled = true;
				notified.enabled = false;
			} else {
				background.sprite = normalBackground;
				lockIcon.enabled = false;
				qty.enabled = false;
				heartIcon.enabled = false;
				if (!selectButton.activeSelf)
					selectButton.SetActive (true);				
				selectedIcon.enabled = false;
				notified.enabled = chefstat.NewChef ();
			}
		} else {
			background.sprite = lockedBackground;
			lockIcon.enabled = true;
			qty.enabled = true;
			heartIcon.enabled = true;
			if (selectButton.activeSelf)
				selectButton.SetActive (false);
			selectedIcon.enabled = false;
			notified.enabled = false;
		}
	}


}
