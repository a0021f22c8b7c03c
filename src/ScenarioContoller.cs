using UnityEngine;

/// <summary>
/// The root of a restaurant's scene prefab: which restaurant it is and the icon of its experience.
/// </summary>
public class ScenarioContoller : MonoBehaviour {
	public int index;
	public Sprite experienceIcon;
}
