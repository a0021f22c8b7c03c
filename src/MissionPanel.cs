using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One daily quest's slot. QuestController fills the texts, bar and badges; the Prepare methods
/// pick the icon: a plain sprite, a shake, or a restaurant.
/// </summary>
public class MissionPanel : MonoBehaviour {
	public Image progressionBar;
	public Text progressionText;
	public Text prizeText;
	public Text description;
	public Image background;
	public Image checkIcon;
	public Image notifIcon;
	public CanvasGroup claimButton;
	public GameObject progressionBarObject;

	[Header("Icons")]
	public Image auxIcon;
	public ShakeIcon shakeIcon;
	public Image restaurantIcon;
	/// <summary>One per restaurant (10).</summary>
	public Sprite[] restaurantSprites;

	public void PrepareForAux(Sprite sprite){
		ClearIcon ();
		auxIcon.sprite = sprite;
		auxIcon.enabled = true;
	}

	public void PrepareForShake(int[] shake, bool sirup = false, bool cream = false){
		ClearIcon ();
		shakeIcon.Show (shake, sirup, cream);
	}

	public void PrepareForRestaurant(int restaurant){
		ClearIcon ();
		restaurantIcon.sprite = restaurantSprites [restaurant];
		restaurantIcon.enabled = true;
	}

	public void ClearIcon(){
		auxIcon.enabled = false;
		shakeIcon.Hide ();
		restaurantIcon.enabled = false;
	}
}
