using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shake drawn in the interface: a glass with one coloured layer per colour slot, and the
/// chocolate syrup and cream toppings. Used by the quest slots and the reward popup.
/// </summary>
public class ShakeIcon : MonoBehaviour {
	public Image glass;
	/// <summary>One layer per colour slot of a shake (4).</summary>
	public Image[] layers;
	/// <summary>Indexed by colour: 0 red, 1 blue, 2 yellow, 3 white.</summary>
	public Color[] colors = { new Color (0.93f, 0.26f, 0.3f, 1f), new Color (0.3f, 0.55f, 0.95f, 1f), new Color (1f, 0.85f, 0.25f, 1f), Color.white };
	public Image sirup;
	public Image cream;

	/// <summary>
	/// Shows the shake: slot i's layer takes the colour in shake[i]; a -1 slot is left out.
	/// </summary>
	public void Show(int[] shake, bool withSirup, bool withCream){
		glass.enabled = true;
		for (int i = 0; i < layers.Length; i++) {
			bool used = i < shake.Length && shake [i] >= 0;
			layers [i].enabled = used;
			if (used)
				layers [i].color = colors [shake [i]];
		}
		sirup.enabled = withSirup;
		cream.enabled = withCream;
	}

	public void Hide(){
		glass.enabled = false;
		foreach (Image layer in layers) {
			layer.enabled = false;
		}
		sirup.enabled = false;
		cream.enabled = false;
	}
}
