/*
 * Drives one tile of the skin shop grid, showing a skin's sprites in either an unlocked look
 * (equipped tick and notification dot) or a tinted locked look (price or free button). SetSkin
 * picks the skin and loads its sprites from SkinsController's dictionaries. RefreshState then
 * applies lock, equip and price state and tells the caller whether this tile is equipped.
 * RefreshText repaints only the price, and Button equips an unlocked skin or opens a popup for a
 * free one. Update pulses the button while parpadeo is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinPanel : MonoBehaviour {

	public SpriteRenderer body;
	public SpriteRenderer back;
	public SpriteRenderer front;
	public SpriteRenderer[] hands;
	public int skinID;
	public Color skinLockedColor;

	public SpriteRenderer maniqui;
	public Color maniquiNormalColor;
	public Color maniquiLockedColor;
	public Image background;
	public Sprite normalBackground;
	public Sprite lockedBackground;
	public Image tick;
	public Image greenEdge;
	public Image buttonBackground;
	public Sprite buttonBackgroundMoney;
	public Sprite buttonBackgroundFree;
	public Text price;
	public GameObject currency;
	public Image currencyImage;
	public Sprite currencyNormal;
	public Sprite currencyHard;
	public GameObject buttonCanvas;
	public GameObject button;
	public Image lockImage;
	public Image notifImage;
	public HorizontalLayoutGroup buttonLayout;
	public CanvasGroup canvasGroup;

	/// <summary>
	/// Set by RefreshState only when skin 0 is locked, and read every frame by Update to pulse the
	/// button.
	/// </summary>
	private bool parpadeo;
	
	/// <summary>
	/// Sprites change here, but tint, tick and price wait for the next RefreshState call.
	/// </summary>
	public void SetSkin(int id)
	{
		skinID = id;
		Refresh();
	}

	/// <summary>
	/// Returns true only when the skin is unlocked and equipped on the current chef; an inactive
	/// tile returns false without being updated.
	/// </summary>
	public bool RefreshState()
	{
		if(!this.gameObject.activeSelf)
			return false;

		if(GeneralStats.skinsUnlocked.prefs[skinID].content)
		{
			maniqui.color = maniquiNormalColor;
			background.sprite = normalBackground;
			body.color = Color.white;
			back.color = Color.white;
			front.color = Color.white;
			foreach(SpriteRenderer hand in hands)
			{
				hand.color = Color.white;
			}


			// Equipped skins are stored per chef, keyed by the current chef's index.
			bool equipped = GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].content == skinID;
			tick.enabled = equipped;
			greenEdge.enabled = equipped;

			if(!buttonCanvas.activeSelf)			
				buttonCanvas.SetActive(true);

			if(button.activeSelf)
				button.SetActive(false);
			lockImage.enabled = false;

			notifImage.enabled = GeneralStats.newSkinsUnlocked.prefs[skinID].content;

			parpadeo = false;
			canvasGroup.interactable = true;
			return equipped;
		}
		else
		{
			maniqui.color = maniquiLockedColor;
			background.sprite = lockedBackground;
			body.color = skinLockedColor;
			back.color = skinLockedColor;
			front.color = skinLockedColor;
			foreach(SpriteRenderer hand in hands)
			{
				hand.color = skinLockedColor;
			}

			tick.enabled = false;
			greenEdge.enabled = false;
			notifImage.enabled = false;

			// A price of zero or more is paid in currency; a negative price marks a skin unlocked
			// through the free button instead.
			bool money = SkinsController.instance.skinsPricesDictionary[skinID] >= 0;


			buttonBackground.sprite = money? buttonBackgroundMoney : buttonBackgroundFree;
			price.text = money? ""+SkinsController.instance.skinsPricesDictionary[skinID]:Localization.GetText("skin_popup",3,false);
			// White when the balance in the skin's currency covers the price, red otherwise; 150
			// coins against a price of 200 gives red.
			price.color = (SkinsController.instance.priceIsSoftDictionary[skinID]?GeneralStats.coins.content:GeneralStats.hardCoins.content)>=SkinsController.instance.skinsPricesDictionary[skinID]?Color.white:Color.red;
			

			if(currency.activeSelf != money)
				currency.SetActive(money);

			if(button.activeSelf != !money)
				button.SetActive(!money);
			// Only free locked tiles stay interactable, so Button's locked branch acts only on
			// them.
			canvasGroup.interactable = !money;

			lockImage.enabled = true;

			price.alignment = money?TextAnchor.MiddleRight:TextAnchor.MiddleCenter;
			// Money tiles right-align the number and leave 6 units of left padding for the
			// currency icon; free tiles center the localized text.
			buttonLayout.padding.left = money?6:0;
			currencyImage.sprite = SkinsController.instance.priceIsSoftDictionary[skinID]?currencyNormal:currencyHard;

			if(!buttonCanvas.activeSelf)			
				buttonCanvas.SetActive(true);

			if(skinID == 0)
				parpadeo = true;

			return false;
		}


	}

	public void RefreshText()
	{
		if(skinID >=0)
		{
		bool money = SkinsController.instance.skinsPricesDictionary[skinID] >= 0;
		buttonBackground.sprite = money? buttonBackgroundMoney : buttonBackgroundFree;
		price.text = money? ""+SkinsController.instance.skinsPricesDictionary[skinID]:Localization.GetText("skin_popup",3,false);
		price.color = (SkinsController.instance.priceIsSoftDictionary[skinID]?GeneralStats.coins.content:GeneralStats.hardCoins.content)>=SkinsController.instance.skinsPricesDictionary[skinID]?Color.white:Color.red;
		}
	}

	public void Refresh()
	{
		// Needs PrepareDictionaries to have run and at least two hands; both hands get the same
		// arm sprite.
		body.sprite = SkinsController.instance.skinsBodiesDictionary[skinID];
		back.sprite = SkinsController.instance.skinsBackDictionary[skinID];
		front.sprite =  SkinsController.instance.skinsFrontDictionary[skinID];
		hands[0].sprite =  SkinsController.instance.skinsArmsDictionary[skinID];
		hands[1].sprite =  SkinsController.instance.skinsArmsDictionary[skinID];

	
	}

	public void Button()
	{
		WoloAudio.WEvent("button",0,1,1);
		// Nothing happens while the main menu reports its bottom panel is not ready.
		if(MainMenuController.instance.ReadyBottomPanel())
		{
			if(GeneralStats.skinsUnlocked.prefs[skinID].content)
			{
				GeneralStats.newSkinsUnlocked.prefs[skinID].SetValue(false,false);
				GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(skinID,false);
				GameControl.instance.chef.SetSkin(SkinsController.instance.skinsBodiesDictionary[skinID], SkinsController.instance.skinsArmsDictionary[skinID], SkinsController.instance.skinsBackDictionary[skinID], SkinsController.instance.skinsFrontDictionary[skinID], SkinsController.instance.isKigurumiDictionary[skinID], skinID);
				SkinsController.instance.RefreshPanels();
			}
			else
			{
				bool money = SkinsController.instance.skinsPricesDictionary[skinID] >= 0;
				if (!money)
				{
                    WoloAudio.WEvent("popup", 0, 1, 1);
					if(skinID == 42)
					{
						SkinsController.instance.rateUsPopup.Prepare(false, "rateSkin");
					}
					else
					{
						// Turns the skin id into its array index, then into its display position,
						// which is what the popup expects.
						SkinsController.instance.popup.PrepareForSkin(SkinsController.instance.skinPosition[SkinsController.instance.FindIndexForID(skinID)]);
					}
				}
			}
		}
	}

	void Update()
	{
		// PingPong of twice the level time sweeps 0 to 1 and back each second, so the scale swings
		// between 0.9 and 1.1; otherwise it rests at 1.
		buttonBackground.transform.localScale = Vector3.one*(parpadeo?Mathf.Lerp(0.9f,1.1f,Mathf.PingPong(Time.timeSinceLevelLoad*2,1)):1);
	}

}
