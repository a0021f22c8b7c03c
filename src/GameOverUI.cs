using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The round's results. It is parked off screen by GameControl and brought back by Show.
/// </summary>
public class GameOverUI : MonoBehaviour {
	/// <summary>
	/// A client gets angry once its patience left falls under this share of its total.
	/// </summary>
	public static float angryClientPercent = 0.3f;

	public Text servedText;
	public Text failedText;
	public Text tipsText;
	public Text gemsText;
	public Text recordText;

	public void Show(int served, int failed, int tips, int gems){
		servedText.text = "" + served;
		failedText.text = "" + failed;
		tipsText.text = "" + tips;
		gemsText.text = "" + gems;
		recordText.text = Localization.GetText ("main_menu", 4, false) + " " + GeneralStats.totalRecord.content;
		transform.position = Vector3.zero;
	}

	public void Continue(){
		WoloAudio.WEvent ("button");
		GameControl.instance.ExitGameOver ();
	}
}
