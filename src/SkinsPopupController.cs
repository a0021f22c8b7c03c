/*
 * Runs the skin detail popup. PrepareForSkin takes a display position, fills in price, currency
 * and buttons, and dresses a preview chef in that skin; Next and Prev step to a neighbouring
 * locked skin. Button buys a paid skin when the balance allows, equipping it and refreshing shop,
 * coins and achievements, or opens the store otherwise. Free skins 40 and 41 open an external page
 * instead, and their callbacks equip them. actualSkinPosition is the state every method shares.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinsPopupController : MonoBehaviour {


	public Text priceText;
	public Image currency;
	public Transform chefTransform;
	public Sprite softCurrency;
	public Sprite hardCurrency;
	public Image littleBackground;
	public Image bigBackground;
	public Text description;
	public GameObject buyButton;
	public GameObject installButton;
	public GameObject popup;
	public Text freeButtonText;

	/// <summary>
	/// A display position, not a skin id; skinPositionDictionary converts it.
	/// </summary>
	private int actualSkinPosition;

	/// <summary>
	/// Preview chef owned by the popup and kept between openings.
	/// </summary>
	private ChefController chef;

	private bool parpadeo;

	/// <summary>
	/// Button, RefreshText and GetActualSkin all read the position stored here.
	/// </summary>
	public void PrepareForSkin(int index)
	{
		actualSkinPosition = index;

		if(!popup.activeSelf)
			popup.SetActive(true);
		if(!GameControl.instance.popupCanvas.activeSelf)
			GameControl.instance.popupCanvas.SetActive(true);

		// The preview is rebuilt when the player's current chef has changed, so it shows the right
		// character.
		if(chef != null && chef.index != GameControl.instance.chef.index)
		{
			Destroy(chef.gameObject);
			chef = null;
		}
		
		int skinIndex = SkinsController.instance.skinPositionDictionary[actualSkinPosition];
		bool money = SkinsController.instance.skinsPricesDictionary[skinIndex] >= 0;
		bool soft = SkinsController.instance.priceIsSoftDictionary[skinIndex];
		int price = SkinsController.instance.skinsPricesDictionary[skinIndex];

		currency.sprite = soft ? softCurrency : hardCurrency;
		// Paid skins use the small background and buy button; free ones use the large background,
		// description and install button.
		littleBackground.enabled = money;
		bigBackground.enabled = !money;
		description.enabled = !money;


		if(buyButton.activeSelf != money)
			buyButton.SetActive(money);
		if(installButton.activeSelf != !money)
			installButton.SetActive(!money);

		priceText.color = Color.white;
		if(money)
		{
			priceText.text = ""+price;
			// Red when the balance in the skin's currency is below the price.
			priceText.color = (SkinsController.instance.priceIsSoftDictionary[skinIndex]?GeneralStats.coins.content:GeneralStats.hardCoins.content)>=SkinsController.instance.skinsPricesDictionary[skinIndex]?Color.white:Color.red;
		}
			

		if(chef == null)
		{
			// Instantiates the chef prefab for the current scenario, with fire and locked state
			// off, under chefTransform.
			chef = Instantiate(GameControl.instance.characterPrefs[GeneralStats.GetChef(GeneralStats.actualScenario.content)]).GetComponent<ChefController>();
			chef.ActivateFire(false);
			chef.SetLocked(false);
			chef.SetLayer("PopupSpriteRenderers");
			chef.gameObject.transform.SetParent(chefTransform.transform);
			chef.transform.localPosition = Vector3.zero;
			chef.transform.localScale = Vector3.one;
		}
		chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[skinIndex], SkinsController.instance.skinsArmsDictionary[skinIndex], SkinsController.instance.skinsBackDictionary[skinIndex], SkinsController.instance.skinsFrontDictionary[skinIndex],SkinsController.instance.isKigurumiDictionary[skinIndex],skinIndex);



		// Only skins 40 and 41 set these texts; other free skins keep whatever was shown before.
		if(skinIndex == 41)
		{
			freeButtonText.text = Localization.GetText("skin_popup",0,false);
			description.text = Localization.GetText("skin_popup",1,false);
		}
		if(skinIndex == 40)
		{
			freeButtonText.text = Localization.GetText("skin_popup",0,false);
			description.text = Localization.GetText("skin_popup",2,false);
		}
		// The buy button pulses only for the skin at position 0.
		parpadeo = index == 0;
	}

	public void RefreshText()
	{
		// Reads the same data as PrepareForSkin but only updates the price text and color.
		if(actualSkinPosition >=0)
		{
		int skinIndex = SkinsController.instance.skinPositionDictionary[actualSkinPosition];
		bool money = SkinsController.instance.skinsPricesDictionary[skinIndex] >= 0;
		bool soft = SkinsController.instance.priceIsSoftDictionary[skinIndex];
		int price = SkinsController.instance.skinsPricesDictionary[skinIndex];
		priceText.color = Color.white;
		if(money)
		{
			priceText.text = ""+price;
			priceText.color = (SkinsController.instance.priceIsSoftDictionary[skinIndex]?GeneralStats.coins.content:GeneralStats.hardCoins.content)>=SkinsController.instance.skinsPricesDictionary[skinIndex]?Color.white:Color.red;
		}
		}
	}



	public void Button()
	{
		int skinIndex = SkinsController.instance.skinPositionDictionary[actualSkinPosition];
		bool money = SkinsController.instance.skinsPricesDictionary[skinIndex] >= 0;
		bool soft = SkinsController.instance.priceIsSoftDictionary[skinIndex];
		int price = SkinsController.instance.skinsPricesDictionary[skinIndex];

		WoloAudio.WEvent("button",0,1,1);
		if(money)
		{
			// Soft prices need enough coins and hard prices enough hard coins; a price of 200 with
			// 150 coins falls through to the store.
			if(soft && GeneralStats.coins.content >= price)
			{
				// Spending, unlocking and equipping come before RefreshPanels, so the tiles redraw
				// with the new skin marked as equipped.
				GeneralStats.coins.Add(-price);
				GeneralStats.skinsUnlocked.prefs[skinIndex].SetValue(true,false);
				GameControl.instance.RefreshCoins();
				GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(skinIndex,false);
	            GameControl.instance.chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[skinIndex], SkinsController.instance.skinsArmsDictionary[skinIndex], SkinsController.instance.skinsBackDictionary[skinIndex], SkinsController.instance.skinsFrontDictionary[skinIndex], SkinsController.instance.isKigurumiDictionary[skinIndex], skinIndex);
				SkinsController.instance.RefreshPanels();
				StaticAnalytics.Got("Skins", ""+skinIndex, GeneralStats.TotalOrders());
				GameControl.instance.RefreshTexts();
				Close();
				ConfetiController.instance.Play();
				GameControl.instance.chef.HappyFace();
				WoloAudio.WEvent("wee",0,1,1);
				QuestController.instance.EvaluateAchievements();
				QuestController.instance.RefreshAchievementsPanel(true);
				GameControl.instance.RefreshNotified();
			}
			else if(!soft && GeneralStats.hardCoins.content >= price)
			{
				GeneralStats.hardCoins.Add(-price);
				GeneralStats.skinsUnlocked.prefs[skinIndex].SetValue(true,false);
				GameControl.instance.RefreshHardCoins();
				GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(skinIndex,false);
				GameControl.instance.chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[skinIndex], SkinsController.instance.skinsArmsDictionary[skinIndex], SkinsController.instance.skinsBackDictionary[skinIndex], SkinsController.instance.skinsFrontDictionary[skinIndex],SkinsController.instance.isKigurumiDictionary[skinIndex], skinIndex);
				SkinsController.instance.RefreshPanels();
				StaticAnalytics.Got("Skins", ""+skinIndex, GeneralStats.TotalOrders());
				GameControl.instance.RefreshTexts();
				Close();
				ConfetiController.instance.Play();
				MainMenuController.instance.RefreshLocked();
				MainMenuController.instance.EnableButtons();
				GameControl.instance.chef.HappyFace();
				WoloAudio.WEvent("wee",0,1,1);
				QuestController.instance.EvaluateAchievements();
				QuestController.instance.RefreshAchievementsPanel(true);
				GameControl.instance.RefreshNotified();
			}
			else
			{
				GameControl.instance.Store();
			}
		}
		else
		{
			// Free skins other than 40 and 41 do nothing here.
			if(skinIndex == 41)
			{
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.hop");
			}
			else if(skinIndex == 40)
			{
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sailorcats");
			}
		}

	}

	/// <summary>
	/// Equips skin 41 on the current chef with no currency spent, then closes with the same
	/// celebration as a purchase.
	/// </summary>
	public void HopCallback()
	{
				GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(41,false);
				GameControl.instance.chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[41], SkinsController.instance.skinsArmsDictionary[41], SkinsController.instance.skinsBackDictionary[41], SkinsController.instance.skinsFrontDictionary[41], SkinsController.instance.isKigurumiDictionary[41], 41);
				SkinsController.instance.RefreshPanels();
				Close();
				ConfetiController.instance.Play();
				MainMenuController.instance.RefreshLocked();
				MainMenuController.instance.EnableButtons();
				GameControl.instance.chef.HappyFace();
				WoloAudio.WEvent("wee",0,1,1);
	}

	/// <summary>
	/// Same as HopCallback, for skin 40.
	/// </summary>
	public void SailorCallback()
	{
		GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(40,false);
		GameControl.instance.chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[40], SkinsController.instance.skinsArmsDictionary[40], SkinsController.instance.skinsBackDictionary[40], SkinsController.instance.skinsFrontDictionary[40], SkinsController.instance.isKigurumiDictionary[40], 40);
		SkinsController.instance.RefreshPanels();
		Close();
		ConfetiController.instance.Play();
		MainMenuController.instance.RefreshLocked();
		MainMenuController.instance.EnableButtons();
		GameControl.instance.chef.HappyFace();
		WoloAudio.WEvent("wee",0,1,1);
	}

	/// <summary>
	/// Returns the skin id at the current position.
	/// </summary>
	public int GetActualSkin()
	{
		int skinIndex = SkinsController.instance.skinPositionDictionary[actualSkinPosition];
		return skinIndex;
	}

	public void Close()
	{
		WoloAudio.WEvent("button",0,1,1);
		if(popup.activeSelf)
			popup.SetActive(false);
		// The popup canvas is hidden even if the popup was already inactive.
		GameControl.instance.popupCanvas.SetActive(false);
	}

	/// <summary>
	/// Steps forward with wrap-around to the next locked skin; with five skins, position 4 moves to
	/// 0. If every skin is unlocked the position stays the same, and after a full lap the loop can
	/// land back on the starting skin.
	/// </summary>
	public void Next()
	{
		WoloAudio.WEvent("button",0,1,1);

		int newActual = actualSkinPosition;
		for (int i = 0; i < SkinsController.instance.skinsIndex.Length; i++) {
			newActual = (newActual + 1) % SkinsController.instance.skinsIndex.Length;
				int skinIndex = SkinsController.instance.skinPositionDictionary[newActual];
				if(!GeneralStats.skinsUnlocked.prefs[skinIndex].content)
				{
					actualSkinPosition = newActual;
					break;
				}
		}

		PrepareForSkin(actualSkinPosition);
	}

	public void Prev()
	{
		WoloAudio.WEvent("button",0,1,1);
		
		int newActual = actualSkinPosition;
		for (int i = 0; i < SkinsController.instance.skinsIndex.Length; i++) {
			// Moving back from position 0 wraps to the last position.
			newActual = (newActual-1 < 0? SkinsController.instance.skinsIndex.Length-1 : newActual-1);
			int skinIndex = SkinsController.instance.skinPositionDictionary[newActual];
			if(!GeneralStats.skinsUnlocked.prefs[skinIndex].content)
			{
				actualSkinPosition = newActual;
				break;
			}
		}
		
		PrepareForSkin(actualSkinPosition);
	}


	void Update()
	{
		// Same one-second pulse as the shop tile, between 0.9 and 1.1.
		buyButton.transform.localScale = Vector3.one*(parpadeo?Mathf.Lerp(0.9f,1.1f,Mathf.PingPong(Time.timeSinceLevelLoad*2,1)):1);
	}

}
