using UnityEngine;

/// <summary>
/// The kitchen's drag and drop. blockInteraction stops every drag, e.g. during the first-time mode.
/// </summary>
public class DragController : MonoBehaviour {
	public static bool blockInteraction = false;
}
