using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options board: shows whether the music is on and whether the game services are connected.
/// </summary>
public class OptionsPanel : MonoBehaviour {
	public Image musicOnIcon;
	public Image musicOffIcon;
	public Image connectedIcon;
	public Image disconnectedIcon;

	public void UpdateOptionsBoard(){
		musicOnIcon.enabled = Options.music.content;
		musicOffIcon.enabled = !Options.music.content;
		connectedIcon.enabled = Options.connected.content;
		disconnectedIcon.enabled = !Options.connected.content;
	}

	public void Music(){
		WoloAudio.WEvent ("button");
		Options.music.SetValue (!Options.music.content, false);
		Options.RefreshOptionsStatic ();
		UpdateOptionsBoard ();
	}

	/// <summary>
	/// Turning the game services on signs in, as GameControl.Start does for a connected player.
	/// </summary>
	public void GameServices(){
		WoloAudio.WEvent ("button");
		Options.connected.SetValue (!Options.connected.content, false);
		if (Options.connected.content) {
			GCenter.Initialize ();
		}
		UpdateOptionsBoard ();
	}

	public void Close(){
		WoloAudio.WEvent ("button");
		gameObject.SetActive (false);
	}
}
