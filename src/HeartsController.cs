using System.Collections;
using UnityEngine;

/// <summary>
/// The hearts of the clients' summary: each heart that lands adds its share to the level bar, and
/// the last heart of a step hands on to the summary's next step.
/// </summary>
public class HeartsController : MonoBehaviour {
	public float heartTime = 0.05f;

	private int pending;

	public void ResetBar(){
		pending = 0;
	}

	public IEnumerator StartAnim(Vector3 from, int qty, float percentPerHeart, float delay){
		pending += qty;
		if (qty <= 0)
			yield break;
		yield return new WaitForSeconds (delay);
		for (int i = 0; i < qty; i++) {
			yield return new WaitForSeconds (heartTime);
			ClienchefsGameOverController.instance.levelBar.fillAmount += percentPerHeart;
			pending--;
			if (pending == 0)
				ClienchefsGameOverController.instance.NextAnim ();
		}
	}
}
