using UnityEngine;

/// <summary>
/// The in-game pause popup: Back resumes the round, Leave abandons it for the main menu.
/// </summary>
public class PausePopup : MonoBehaviour {

	public void Back(){
		WoloAudio.WEvent ("button");
		Time.timeScale = 1f;
		gameObject.SetActive (false);
	}

	public void Leave(){
		Back ();
		GameControl.instance.HardLeave ();
	}
}
