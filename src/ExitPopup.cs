using UnityEngine;

/// <summary>
/// The popup the back button opens in the menus. GameControl makes a new one on each back press.
/// </summary>
public class ExitPopup : MonoBehaviour {

	/// <summary>
	/// Closes by destroying the popup, so GameControl's reference goes null and the next back press
	/// opens a new one.
	/// </summary>
	public void No(){
		WoloAudio.WEvent ("button");
		Destroy (gameObject);
	}

	public void Yes(){
		WoloAudio.WEvent ("button");
		Application.Quit ();
	}
}
