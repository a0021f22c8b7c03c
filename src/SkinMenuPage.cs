using UnityEngine;

/// <summary>
/// One page of the costume shop: eight cards, plus the "no costume" card the first page shows.
/// </summary>
public class SkinMenuPage : MonoBehaviour {
	public SkinPanel[] panels;
	public GameObject nullPanel;
}
