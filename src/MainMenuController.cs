using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu around the current restaurant: the equipped cook standing in it, the play and
/// share buttons, the restaurant arrows and the intro animation of the bottom panel.
/// </summary>
public class MainMenuController : MonoBehaviour {
	public static MainMenuController instance;
	/// <summary>
	/// -1, or the restaurant just unlocked, whose share pays the daily gem.
	/// </summary>
	public static int newScenario = -1;
	public static bool avoidSFX = true;

	/// <summary>
	/// True while the cook shown is not the one equipped in the current restaurant, so the cached
	/// cook in GameControl must be asked for again.
	/// </summary>
	public static bool unknownChef {
		get {
			return instance == null || instance.shownChef == null || instance.shownGlobalIndex != GeneralStats.GetChef (GeneralStats.actualScenario.content);
		}
	}

	public Transform chefContainer;
	public Text playText;
	public Text priceText;
	public GameObject priceCurrency;
	public GameObject shareButton;
	public GameObject shareGem;
	public GameObject[] scenarioArrows;
	public RectTransform bottomPanel;
	public float introTime = 0.5f;
	public float bottomPanelHiddenY = -400f;

	private ChefController shownChef;
	private int shownGlobalIndex = -1;
	private bool firstTime;
	private bool preparingForPlay;
	private float introTimer = -1f;

	void Awake(){
		instance = this;
	}

	public void Initialize(){
		ChangedChef (GeneralStats.actualScenario.content);
		SetBottomPanel (0f);
	}

	/// <summary>
	/// The cook shown for the current restaurant, rebuilt when the restaurant or its equipped cook
	/// changed since it was made.
	/// </summary>
	public ChefController ActualSelectedChef(){
		if (unknownChef) {
			ChangedChef (GeneralStats.actualScenario.content);
		}
		return shownChef;
	}

	/// <summary>
	/// Replaces the shown cook by the one equipped in that restaurant, wearing its costume.
	/// </summary>
	public void ChangedChef(int scenario){
		if (shownChef != null) {
			Destroy (shownChef.gameObject);
		}
		shownGlobalIndex = GeneralStats.GetChef (scenario);
		shownChef = Instantiate<GameObject> (GameControl.instance.characterPrefs [shownGlobalIndex]).GetComponent<ChefController> ();
		shownChef.transform.SetParent (chefContainer);
		shownChef.transform.localPosition = Vector3.zero;
		shownChef.transform.localScale = Vector3.one;
		int skin = GeneralStats.skinsEquipped.prefs [scenario].content;
		if (skin >= 0 && SkinsController.instance.skinsBodiesDictionary != null && SkinsController.instance.skinsBodiesDictionary.ContainsKey (skin)) {
			shownChef.SetSkin (SkinsController.instance.skinsBodiesDictionary [skin], SkinsController.instance.skinsArmsDictionary [skin], SkinsController.instance.skinsBackDictionary [skin], SkinsController.instance.skinsFrontDictionary [skin], SkinsController.instance.isKigurumiDictionary [skin], skin);
		} else {
			shownChef.SetSkin (null, null, null, null, false, -1);
		}
		shownChef.ActivateFire (false);
		shownChef.SetLocked (!GeneralStats.unlockedRestaurants.prefs [scenario].content);
		EnableButtons ();
	}

	public void SetFirstTime(){
		firstTime = true;
		EnableButtons ();
	}

	public void CancelFirstTime(){
		firstTime = false;
		EnableButtons ();
	}

	/// <summary>
	/// Back from a round: the cook stands in the menu again and the menu takes clicks.
	/// </summary>
	public void ResetPos(){
		preparingForPlay = false;
		ActualSelectedChef ().transform.localPosition = Vector3.zero;
		if (ReadyBottomPanel ())
			SetBottomPanel (1f);
	}

	public void RefreshLocked(){
		ActualSelectedChef ().SetLocked (!GeneralStats.unlockedRestaurants.prefs [GeneralStats.actualScenario.content].content);
		EnableButtons ();
	}

	/// <summary>
	/// The play button says play, or unlock with the restaurant's gem price (red when short); the
	/// share button shows while the restaurant just unlocked still pays its daily gem.
	/// </summary>
	public void EnableButtons(){
		int scenario = GeneralStats.actualScenario.content;
		bool unlocked = GeneralStats.unlockedRestaurants.prefs [scenario].content;
		playText.text = Localization.GetText ("main_menu", unlocked ? 0 : 1);
		priceText.enabled = !unlocked;
		priceText.text = "" + GeneralStats.scenarioPrices [scenario];
		priceText.color = GeneralStats.hardCoins.content >= GeneralStats.scenarioPrices [scenario] ? Color.white : Color.red;
		if (priceCurrency.activeSelf == unlocked)
			priceCurrency.SetActive (!unlocked);
		bool share = newScenario == scenario && !GeneralStats.dailyShareGemClaimed.content;
		if (shareButton.activeSelf != share)
			shareButton.SetActive (share);
		for (int i = 0; i < scenarioArrows.Length; i++) {
			if (scenarioArrows [i].activeSelf == firstTime)
				scenarioArrows [i].SetActive (!firstTime);
		}
	}

	/// <summary>
	/// The bottom panel takes clicks once its intro has played.
	/// </summary>
	public bool ReadyBottomPanel(){
		return introTimer >= introTime;
	}

	public bool Ready(){
		return ReadyBottomPanel () && !preparingForPlay;
	}

	public void PrepareForPlay(){
		preparingForPlay = true;
		SetBottomPanel (0f);
	}

	public void StartAnim(){
		introTimer = 0f;
		if (!avoidSFX)
			WoloAudio.WEvent ("whoosh");
	}

	void Update(){
		if (introTimer >= 0f && introTimer < introTime) {
			introTimer += Time.deltaTime;
			SetBottomPanel (Mathf.Clamp01 (introTimer / introTime));
		}
	}

	void SetBottomPanel(float shown){
		bottomPanel.anchoredPosition = new Vector2 (bottomPanel.anchoredPosition.x, Mathf.Lerp (bottomPanelHiddenY, 0f, shown));
	}
}
