/*
 * Opens a popup showing a fresh model of the chef at characterPrefs[index] with its progress
 * toward the maximum; Close hides the popup and the shared popup canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChefPopup : MonoBehaviour {
	public GameObject popup;
	public GameObject chefTransform;
	public Text progress;
	public Image clientBar;
	private ChefController chef;

	public void PrepareForSkin(int index){
		if(!popup.activeSelf)
			popup.SetActive (true);

		if(!GameControl.instance.popupCanvas.activeSelf)
			GameControl.instance.popupCanvas.SetActive (true);

		// The previous model is destroyed first, so repeated calls leave a single chef under
		// chefTransform.
		if(chef != null){
			Destroy (chef.gameObject);
			chef = null;
		}
		
		chef = Instantiate<GameObject> (GameControl.instance.characterPrefs [index]).GetComponent<ChefController>();
		chef.ActivateFire (false);
		chef.SetLocked (false);
		chef.SetLayer ("PopupSpriteRenderers");
		chef.gameObject.transform.SetParent (chefTransform.transform);
		chef.transform.localPosition = Vector3.zero;
		chef.transform.localScale = Vector3.one;
		progress.text = GeneralStats.chefs [index].Progress ().ToString () + "/" + GeneralStats.chefs [index].MaxProgress ().ToString ();
		// The casts keep the division fractional: progress 3 of 10 gives "3/10" and a 0.3 fill.
		clientBar.fillAmount = (float)GeneralStats.chefs [index].Progress () / (float)GeneralStats.chefs [index].MaxProgress ();
	}

	public void Close(){
		WoloAudio.WEvent ("button");
		if(popup.activeSelf)
			popup.SetActive (false);

		GameControl.instance.popupCanvas.SetActive (false);
	}
}
