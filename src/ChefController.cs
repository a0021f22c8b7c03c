using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cook's figure: its body pieces, costume, face and overlays. index is the restaurant the cook
/// belongs to. The "soft" renderers are the figure itself (body, arms, costume, eyes, mouth); the
/// overlays (fire, lock, notification) keep their own sorting layer unless SetLayer moves them too.
/// </summary>
public class ChefController : MonoBehaviour {
	public int index;

	[Header("Body")]
	public SpriteRenderer[] bodyRenderers;
	public SpriteRenderer[] armsRend;
	/// <summary>The cook's own arm sprites, one per arm renderer, put back when a costume is removed.</summary>
	public Sprite[] arms;
	/// <summary>Body pieces a full-body (kigurumi) costume covers, such as the hair or hat.</summary>
	public SpriteRenderer[] kigurumiHidden;

	[Header("Costume")]
	public SpriteRenderer skinBody;
	public SpriteRenderer skinBack;
	public SpriteRenderer skinFront;

	[Header("Face")]
	public SpriteRenderer[] normalEyes;
	/// <summary>0 and 1 are the angry eyes, 2 to 5 the flames in them.</summary>
	public SpriteRenderer[] fireEyes;
	public SpriteRenderer normalMouth;
	public Sprite normalMouthSprite;
	public Sprite closedAngryMouth;
	public Sprite happyMouthSprite;
	public float happyFaceTime = 1.5f;

	[Header("Overlays")]
	public SpriteRenderer[] fire;
	public SpriteRenderer lockRenderer;
	public SpriteRenderer notification;
	public Color lockedColor = new Color (0.15f, 0.15f, 0.15f, 1f);

	[HideInInspector]
	public int skinID = -1;

	private float happyTimer;

	/// <summary>
	/// The figure's own renderers, nulls left out: body, arms, costume, eyes and mouth.
	/// </summary>
	private List<SpriteRenderer> FigureRenderers(){
		List<SpriteRenderer> list = new List<SpriteRenderer> ();
		AddAll (list, bodyRenderers);
		AddAll (list, armsRend);
		AddAll (list, new SpriteRenderer[]{ skinBody, skinBack, skinFront, normalMouth });
		AddAll (list, normalEyes);
		AddAll (list, fireEyes);
		return list;
	}

	private static void AddAll(List<SpriteRenderer> list, SpriteRenderer[] renderers){
		if (renderers == null)
			return;
		foreach (SpriteRenderer r in renderers) {
			if (r != null)
				list.Add (r);
		}
	}

	private static void Enable(SpriteRenderer[] renderers, bool enabled){
		if (renderers == null)
			return;
		foreach (SpriteRenderer r in renderers) {
			if (r != null)
				r.enabled = enabled;
		}
	}

	/// <summary>
	/// The on-fire look: fiery eyes and flames instead of the normal eyes.
	/// </summary>
	public void ActivateFire(bool active){
		Enable (fireEyes, active);
		Enable (fire, active);
		Enable (normalEyes, !active);
	}

	/// <summary>
	/// Shows the happy mouth for happyFaceTime seconds; Update puts the normal mouth back.
	/// </summary>
	public void HappyFace(){
		if (normalMouth == null || happyMouthSprite == null)
			return;
		normalMouth.sprite = happyMouthSprite;
		happyTimer = happyFaceTime;
	}

	/// <summary>
	/// The calm face: normal eyes, no angry or fiery eyes nor flames, normal mouth.
	/// </summary>
	public void ResetExpression(){
		happyTimer = 0;
		ActivateFire (false);
		if (normalMouth != null)
			normalMouth.sprite = normalMouthSprite;
	}

	/// <summary>
	/// The locked look shows the lock and tints the whole figure dark; unlocking puts it back to white.
	/// </summary>
	public void SetLocked(bool locked){
		if (lockRenderer != null)
			lockRenderer.enabled = locked;
		foreach (SpriteRenderer r in FigureRenderers ()) {
			r.color = locked ? lockedColor : Color.white;
		}
	}

	/// <summary>
	/// Moves the figure and its overlays to the sorting layer, e.g. to draw it over a popup.
	/// </summary>
	public void SetLayer(string layer){
		SetLayerSoft (layer);
		List<SpriteRenderer> overlays = new List<SpriteRenderer> ();
		AddAll (overlays, fire);
		AddAll (overlays, new SpriteRenderer[]{ lockRenderer, notification });
		foreach (SpriteRenderer r in overlays) {
			r.sortingLayerName = layer;
		}
	}

	/// <summary>
	/// Moves only the figure's own renderers to the sorting layer; the overlays stay where they are.
	/// </summary>
	public void SetLayerSoft(string layer){
		foreach (SpriteRenderer r in FigureRenderers ()) {
			r.sortingLayerName = layer;
		}
	}

	/// <summary>
	/// Dresses the cook. Null sprites mean no costume: the costume renderers are hidden and the arms
	/// get the cook's own sprites back. A kigurumi covers the pieces listed in kigurumiHidden.
	/// </summary>
	public void SetSkin(Sprite body, Sprite armsSprite, Sprite back, Sprite front, bool kigurumi, int id){
		skinID = id;
		SetCostumePiece (skinBody, body);
		SetCostumePiece (skinBack, back);
		SetCostumePiece (skinFront, front);
		for (int i = 0; armsRend != null && i < armsRend.Length; i++) {
			if (armsSprite != null)
				armsRend [i].sprite = armsSprite;
			else if (arms != null && i < arms.Length)
				armsRend [i].sprite = arms [i];
		}
		Enable (kigurumiHidden, !kigurumi);
	}

	private static void SetCostumePiece(SpriteRenderer renderer, Sprite sprite){
		if (renderer == null)
			return;
		renderer.sprite = sprite;
		renderer.enabled = sprite != null;
	}

	void Update(){
		if (happyTimer > 0) {
			happyTimer -= Time.deltaTime;
			if (happyTimer <= 0 && normalMouth != null)
				normalMouth.sprite = normalMouthSprite;
		}
	}
}
