using UnityEngine;

/// <summary>
/// Shares the current restaurant's cook through the device's share sheet.
/// </summary>
public class AlternateShare : MonoBehaviour {
	public static AlternateShare instance;

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// skin is the costume the cook wears (-1 for none). The share sheet calls done when it completes.
	/// The text names the cook and its restaurant, and says when it wears a costume.
	/// </summary>
	public void PrepareForSkin(int skin, System.Action done){
		int restaurant = GameControl.instance.chef.index;
		string text = Localization.GetText ("share", skin >= 0 ? 2 : 1)
			.Replace ("{x}", GeneralStats.chefs [GeneralStats.GetChef (restaurant)].Name ())
			.Replace ("{y}", Localization.GetText ("restaurant_names", restaurant));
		DeviceShare.Share (Localization.GetText ("share", 0), text, done);
	}
}
