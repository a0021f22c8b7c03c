/*
 * Holds the skin catalogue as parallel inspector arrays, turns them into id-keyed dictionaries,
 * and keeps the shop's pages of SkinPanel tiles in step with saved unlock and equip state.
 * Initialize builds the dictionaries before the first refresh. RefreshPanels asks every tile for
 * its state and scrolls to the page holding the equipped skin. Setting refreshPanels assigns skins
 * to tiles by display position.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;


/// <summary>
/// Lets Update run in the editor, so the refreshPanels flag can lay out tiles without playing.
/// </summary>
[ExecuteInEditMode]
public class SkinsController : MonoBehaviour {

	public static SkinsController instance;

	/// <summary>
	/// Entry i of each array describes the same skin, with skinsIndex[i] as its id.
	/// </summary>
	public int[] skinsIndex;
	public Sprite[] skinsBodies;
	public Sprite[] skinsBack;
	public Sprite[] skinsFront;
	public Sprite[] skinsArms;
	public bool[] isKigurumi;
	public int[] skinsPrices;
	public bool[] priceIsSoft;
	public int[] skinPosition;

	public SkinMenuPage[] menuPages;

	public SkinsPopupController popup;
	public ScreenSwipe pagesController;
	public RateUsPoupup rateUsPopup;

	public Dictionary<int, Sprite> skinsBodiesDictionary;
	public Dictionary<int, Sprite> skinsArmsDictionary;
	public Dictionary<int, Sprite> skinsBackDictionary;
	public Dictionary<int, Sprite> skinsFrontDictionary;
	public Dictionary<int, bool> isKigurumiDictionary;
	public Dictionary<int, int> skinsPricesDictionary;
	public Dictionary<int, bool> priceIsSoftDictionary;
	/// <summary>
	/// Maps display position to skin id, the reverse of skinPosition.
	/// </summary>
	public Dictionary<int, int> skinPositionDictionary;

	public bool refreshPanels;


	void Awake(){
		instance = this;
	}

	public void PrepareDictionaries()
	{
		// Builds only once; a repeated id or position makes Add throw, as does any array shorter
		// than skinsIndex.
		if (skinsBodiesDictionary == null) {
			skinsBodiesDictionary = new Dictionary<int, Sprite> (skinsIndex.Length);
			skinsBackDictionary = new Dictionary<int, Sprite> (skinsIndex.Length);
			skinsFrontDictionary = new Dictionary<int, Sprite> (skinsIndex.Length);
			skinsArmsDictionary = new Dictionary<int, Sprite> (skinsIndex.Length);
			skinsPricesDictionary = new Dictionary<int, int> (skinsIndex.Length);
			priceIsSoftDictionary = new Dictionary<int, bool> (skinsIndex.Length);
            isKigurumiDictionary = new Dictionary<int, bool>(skinsIndex.Length);
			skinPositionDictionary = new Dictionary<int, int>(skinsIndex.Length);
			for (int i = 0; i < skinsIndex.Length; i++) {
				skinsBodiesDictionary.Add (skinsIndex [i], skinsBodies [i]);
				skinsBackDictionary.Add (skinsIndex [i], skinsBack [i]);
				skinsFrontDictionary.Add (skinsIndex [i], skinsFront [i]);
				skinsArmsDictionary.Add (skinsIndex [i], skinsArms [i]);
				skinsPricesDictionary.Add (skinsIndex [i], skinsPrices [i]);
				priceIsSoftDictionary.Add (skinsIndex [i], priceIsSoft [i]);
                isKigurumiDictionary.Add(skinsIndex[i], isKigurumi[i]);
				skinPositionDictionary.Add(skinPosition[i], skinsIndex[i]);
			}
		}
	}

	public void Initialize()
	{
		PrepareDictionaries ();
		RefreshPanels ();
	}

	public void RefreshPanelsText()
	{
		popup.RefreshText ();
		for (int i = 0; i < menuPages.Length; i++) {
			for (int j = 0; j < menuPages [i].panels.Length; j++) {
				menuPages [i].panels [j].RefreshText ();
			}
		}
	}

	public int  RefreshPanels()
	{
		int equipped = -1;
		for (int i = 0; i < menuPages.Length; i++) {
			for (int j = 0; j < menuPages [i].panels.Length; j++) {
				if(menuPages [i].panels [j].RefreshState())
					equipped = i*8+j;
			}
		}

		int initialPage = 0;

		// With nothing equipped, -1 / 8 truncates to 0 and the first page is shown.
		initialPage = equipped / 8;

		pagesController.GoToScreen (initialPage);

		return equipped;
	}

	public int  FindIndexForID(int id)
	{
		for (int i = 0; i < skinsIndex.Length; i++) {
			if (skinsIndex [i] == id)
				return i;
		}
		// -1 means the id is not in skinsIndex.
		return -1;
	}

	void Update(){
		if (refreshPanels) {
			PrepareDictionaries ();
			for (int i = 0; i < skinsBodies.Length; i++) {
				if (instance == null)
					instance = this;
				if(i == 0)
				{
					// The first page shows its null panel and hides its last tile, leaving it
					// seven skin slots.
					menuPages [i].nullPanel.SetActive (true);
					menuPages [i].panels [menuPages [i].panels.Length - 1].gameObject.SetActive (false);
				}

                Debug.Log(i);
				// Positions 0 to 6 fill page 0, position 7 opens page 1, and later ones use
				// (i+1)/8 and (i+1)%8, so position 8 lands on page 1, tile 1.
				menuPages [i == 7?1:i < 7?0:(i+1)/(8)].panels [i == 7?0:i<7?i:((i+1) % 8)].SetSkin (skinPositionDictionary[i]);
			}


			refreshPanels = false;
		}
	}

	public void RemoveSkin()
	{
        WoloAudio.WEvent("button", 0, 1, 1);
        // Stores -1 as the chef's equipped skin and clears all sprites before redrawing the tiles.
        GeneralStats.skinsEquipped.prefs[GameControl.instance.chef.index].SetValue(-1,false);
		GameControl.instance.chef.SetSkin(null,null,null,null,false, -1);
		RefreshPanels ();
	}
}
