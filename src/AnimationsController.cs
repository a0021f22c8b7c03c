using UnityEngine;

/// <summary>
/// Shared animation settings: the curve and speeds of the angry clients' shaking hands.
/// </summary>
public class AnimationsController : MonoBehaviour {
	public static AnimationsController instance;

	public AnimationCurve angryHands;
	public float angryHandsScaler = 0.1f;
	public float angryHandsTimeScaler = 2f;
	public float veryAngryHandsTimeScaler = 4f;

	void Awake(){
		instance = this;
	}
}
