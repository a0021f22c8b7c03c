using UnityEngine;

/// <summary>
/// A full-screen veil that blocks touches while something outside the game runs, such as a video ad.
/// veil is a child object, so this component keeps running while the veil is hidden.
/// </summary>
public class Veil : MonoBehaviour {
	public static Veil instance;
	public GameObject veil;

	private float timer;

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// Shows the veil; it hides itself after the given seconds in case nothing disables it.
	/// </summary>
	public void ActiveVeilWithTimer(float seconds){
		timer = seconds;
		if (!veil.activeSelf)
			veil.SetActive (true);
	}

	public void DisableVeil(){
		timer = 0;
		if (veil.activeSelf)
			veil.SetActive (false);
	}

	void Update(){
		if (timer > 0) {
			timer -= Time.deltaTime;
			if (timer <= 0)
				DisableVeil ();
		}
	}
}
