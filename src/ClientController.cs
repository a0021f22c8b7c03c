/*
 * Moves a client character between two points and drives its mood. Tweens push a 0-to-1 parameter
 * through SetPosition, which interpolates between the stored initial and end points. The state set
 * by the Start methods picks the per-frame arm animation in Update. SetEndAndInitial must be
 * called before any tween, or positions interpolate between zero vectors.
 */
using UnityEngine;
using System;

public class ClientController : MonoBehaviour {
	public enum ClientState{Normal, Angry, VeryAngry, ToNormal } 
	public ChefController character;
	private float actualT;

	public ClientState state;
	private bool visible;
	private Vector2 endPos;
	private Vector2 initialPos;
	private Vector3 armPos0;
	private Vector3 armPos1;
	private bool side;
	private float timer;

	/// <summary>
	/// Tweens actualT from its current value to the target in 0.4 seconds. onEnd names a method on
	/// this object to run at the end; Null is the no-op used when there is none.
	/// </summary>
	private void TweenPage(float to, iTween.EaseType easeType, string onEnd = null){
		iTween.ValueTo (gameObject, iTween.Hash ("from", (float)actualT, "to", (float)to, "easeType", easeType, "time", 0.4f, "onupdate", (Action<float>)(x => {
			SetPosition (x);
		})
			, "oncomplete", onEnd != null ? onEnd : "Null"));
	}

	public void Null(){
		
	}

	/// <summary>
	/// Goes out and, on completion, comes back in.
	/// </summary>
	public void TweenOutIn(){
		TweenPage (0,iTween.EaseType.easeInBack, "TweenIn");
	}

	public void TweenIn(){
		TweenPage (1, iTween.EaseType.easeOutBack);
	}

	public void TweenOut(){
		TweenPage (0, iTween.EaseType.easeInBack);
	}


	private void Awake(){
		character.ResetExpression ();
		character.SetLayerSoft ("Client");
		// Rest positions of the two arms, used as the base of the bobbing and restored by
		// StartNormal.
		armPos0 = character.armsRend [0].transform.localPosition;
		armPos1 = character.armsRend [1].transform.localPosition;
		character.lockRenderer.enabled = false;
		character.notification.enabled = false;
	}

	public void SetEndAndInitial(Vector2 _initial, Vector2 _end){
		endPos = _end;
		initialPos = _initial;
	}

	public void Show(){
			// Stops any running tween and delays the way in by 0.3 seconds; Hide cancels that
			// pending call if it comes first.
			iTween.Stop (gameObject);
			Invoke ("TweenIn", 0.3f);
		visible = true;
	}

	public void Hide(){
		CancelInvoke ("TweenIn");
		// Only a visible client tweens out, so hiding twice does not restart the tween.
		if (visible) {
			iTween.Stop (gameObject);
			TweenOut ();
		}
		visible = false;
	}

	public void SetPosition(float t){
		actualT = t;
		// Only values above 1.05, which the Back easings can produce beyond their end points,
		// switch the arms' sorting layer: to Default while visible, and back to Client once
		// hidden.
		if (t > 1.05f && character.arms.Length > 0) {
			if (visible && character.armsRend [0].sortingLayerName != "Default") {
				character.armsRend [0].sortingLayerName = "Default";
				character.armsRend [1].sortingLayerName = "Default";
			} else if(!visible && character.armsRend [0].sortingLayerName != "Client") {
				character.armsRend [0].sortingLayerName = "Client";
				character.armsRend [1].sortingLayerName = "Client";
			}
		}
		// LerpUnclamped lets t outside 0..1 carry the client past the end points.
		transform.position = Vector2.LerpUnclamped (initialPos, endPos, t);
	}

	private void ToggleAngryEyes(bool _mode){
		character.fireEyes [0].enabled = _mode;
		character.fireEyes [1].enabled = _mode;
		// Slots 0 and 1 follow _mode, while slots 2 to 5 are switched off together whenever slot 2
		// is on, so fireEyes needs at least six entries.
		if (character.fireEyes [2].enabled == true) {
			character.fireEyes [2].enabled = false;
			character.fireEyes [3].enabled = false;
			character.fireEyes [4].enabled = false;
			character.fireEyes [5].enabled = false;
		} 
	}

	public void StartVeryAngry(){
		character.normalEyes [0].enabled = false;
		character.normalEyes [1].enabled = false;
		ToggleAngryEyes (true);
		if (character.normalMouth != null ) {
			character.normalMouth.sprite = character.closedAngryMouth;
		}
		state = ClientState.VeryAngry;
	}

	public void StartAngry(){
		timer = 0f;
		character.normalEyes [0].enabled = true;
		character.normalEyes [1].enabled = true;
		ToggleAngryEyes (false);
		if(character.normalMouth != null && character.closedAngryMouth != null){
			character.normalMouth.sprite = character.closedAngryMouth;
		}
		state = ClientState.Angry;
	}

	public void ToNormal(){
		timer = 0f;
		state = ClientState.ToNormal;
	}

	public void StartNormal(){
		timer = 0f;
		character.normalEyes [0].enabled = true;
		character.normalEyes [1].enabled = true;
		ToggleAngryEyes (false);
		if (character.normalMouth != null) {
			character.normalMouth.sprite = character.normalMouthSprite;
		}
		state = ClientState.Normal;
		character.armsRend [0].transform.localPosition = armPos0;
		character.armsRend [1].transform.localPosition = armPos1;
	}

	private void Update(){

		if(Input.GetKeyDown(KeyCode.H)){
			StartVeryAngry ();
		}

		if (state == ClientState.Angry) {
			for (int i = 0; i < character.armsRend.Length; i++) {
				// The hands bob upward by angryHandsScaler times the angryHands curve, sampled at
				// the fractional part of timer so the motion repeats every timer unit.
				Vector3 newPos = Vector3.LerpUnclamped (Vector3.zero, Vector3.up * AnimationsController.instance.angryHandsScaler, AnimationsController.instance.angryHands.Evaluate (timer % 1));

				character.armsRend [0].transform.localPosition = armPos0 + newPos;
				character.armsRend [1].transform.localPosition = armPos1 + newPos;
			}
			timer += Time.deltaTime * AnimationsController.instance.angryHandsTimeScaler;
			return;
		}

		if (state == ClientState.VeryAngry) {

			Vector3 newPos = Vector3.LerpUnclamped (Vector3.zero, Vector3.up * AnimationsController.instance.angryHandsScaler, AnimationsController.instance.angryHands.Evaluate (timer % 1));

			character.armsRend [0].transform.localPosition = armPos0 + newPos;
			character.armsRend [1].transform.localPosition = armPos1 + newPos;
			
			// Same bob as Angry, but advanced with the very-angry time scale.
			timer += Time.deltaTime * AnimationsController.instance.veryAngryHandsTimeScaler;
			return;
		}

		if (state == ClientState.ToNormal) {
			// Each frame the arms move a deltaTime fraction of the way back to rest; after 0.3
			// seconds StartNormal snaps them there.
			Vector3 newPos0 = Vector3.LerpUnclamped (character.armsRend [0].transform.localPosition, armPos0, Time.deltaTime);
			Vector3 newPos1 = Vector3.LerpUnclamped (character.armsRend [1].transform.localPosition, armPos1, Time.deltaTime);

			character.armsRend [0].transform.localPosition = newPos0 ;
			character.armsRend [1].transform.localPosition = newPos1;
			timer += Time.deltaTime;
			if (timer > 0.3) {
				StartNormal ();
			}
			return;
		}

	}
}
