using UnityEngine;

/// <summary>
/// The restaurant's curtain: closed over a locked restaurant, opened when it is unlocked. The
/// curtain slides between its closed and open local positions.
/// </summary>
public class IngameCurtainController : MonoBehaviour {
	public Transform curtain;
	public Vector3 closedPosition;
	public Vector3 openPosition;
	public float openTime = 1f;

	private float timer = -1;

	public void SetOpen(){
		timer = -1;
		curtain.localPosition = openPosition;
	}

	public void SetClosed(){
		timer = -1;
		curtain.localPosition = closedPosition;
	}

	/// <summary>
	/// Opens the curtain from closed over openTime seconds, one step per frame in Update.
	/// </summary>
	public void StartAnim(){
		timer = 0;
		curtain.localPosition = closedPosition;
	}

	void Update(){
		if (timer < 0)
			return;
		timer += Time.deltaTime;
		float t = Mathf.Clamp01 (timer / openTime);
		// Eases out, so the curtain slows down as it reaches the top.
		curtain.localPosition = Vector3.Lerp (closedPosition, openPosition, 1 - (1 - t) * (1 - t));
		if (t >= 1)
			timer = -1;
	}
}
