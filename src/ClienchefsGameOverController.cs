/*
 * Plays the end-of-round summary. It spawns the zone's non-equipped chefs with the clients each
 * served, then fills the zone XP bar level by level while hearts fly from each chef. Control moves
 * through popups: ClosedPopup plays the next bar segment, NextAnim shows the reward for the level
 * just reached, and CheckChefs shows each newly unlocked chef until EndAnim reveals the buttons.
 * Watching the video grants the round's XP and chef progress again and replays the summary with
 * doubleDone set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ClienchefsGameOverController : MonoBehaviour {
	public int heartsScale = 1;
	public static ClienchefsGameOverController instance;
	public Image levelBar;
	public SpriteRenderer  levelIcon;
	public Text levelBarText;
	public Transform[] clientsContainers;
	public Text[] clientsExp;
	public Image[] clientsDoubleIcon;
	public GameObject videoButton;
	public GameObject continueButton;
    public HeartsController heartsController;

	public float startAnimDelay = 0.175f;

	private List<Cooking.Reward> rewards;
	private int initialXP;
	private int[] clientsServed;
	private int totalXPgiven;
	private ChefController[] clients = new ChefController[3];
	private List<AnimInfo> lvlAnims;
	private int animIndex;
	private List<int> chefsUnlocked;
	private bool doubleDone;
	private bool rateUs;

	public ClienchefsGameOverController(){
		instance = this;
	}

	/// <summary>
	/// Must run before EnterPanel, since ClosedPopup and NextAnim read the rewards, lvlAnims and
	/// animIndex set here.
	/// </summary>
	public void PrepareFor(int _initialXP, List<Cooking.Reward> _rewards, int[] _clientsServed, int _totalXPgiven, bool _doubleDone = false){
		videoButton.SetActive (false);
		continueButton.SetActive (false);
		doubleDone = _doubleDone;
		totalXPgiven = _totalXPgiven;
		rewards = _rewards;
		initialXP = _initialXP;
		clientsServed = _clientsServed;
		levelIcon.sprite = GameControl.instance.actualScenario.experienceIcon;
		for (int i = 0; i < clients.Length; i++) {
			if(clients[i] != null){
				Destroy (clients [i].gameObject);
			}

			clientsDoubleIcon[i].enabled = doubleDone;

		}

		int[] clientsServedAux = new int[3]; //necesario para saber la cantidad de corazones que dar y cuales, en lvlAnims no se puede guardar porque cambia con los dobles
		int anySkip = 0;
	
		if(chefsUnlocked == null){
			chefsUnlocked = new List<int> ();
		}
		chefsUnlocked.Clear ();
		// The equipped chef is skipped, so anySkip packs the remaining chefs into consecutive
		// container slots starting at 0.
		for (int i = 0; i < clientsServed.Length; i++) {
			if(GeneralStats.chefsEquipped.prefs[MainMenuController.instance.ActualSelectedChef().index].content != i){
				int index = GeneralStats.actualScenario.content * 4 + i;
				clients [anySkip] = Instantiate<GameObject> (GameControl.instance.characterPrefs [index]).GetComponent<ChefController> ();
				clients [anySkip].ActivateFire (false);
				clients [anySkip].SetLocked (false);
				clients [anySkip].SetLayer ("InGameInterfaceSpriteRenderers");
				clients [anySkip].gameObject.transform.SetParent (clientsContainers [anySkip].transform);
				clients [anySkip].transform.localPosition = Vector3.zero;
				clients [anySkip].transform.localScale = Vector3.one;
				clientsExp [anySkip].text = "+" + clientsServed[i];
				clientsServedAux [anySkip] = clientsServed [i];
				// Progress already includes this round, so subtracting clientsServed[i] gives its
				// value before the round. A non-main chef that was below MaxProgress then and now
				// reports Unlocked is flagged new and queued for its popup.
				if (!GeneralStats.chefs [index].mainChef && GeneralStats.chefs [index].Progress () - clientsServed [i] < GeneralStats.chefs [index].MaxProgress () && GeneralStats.chefs [index].Unlocked () ) {
					GeneralStats.chefs [index].Unlock ();
					GeneralStats.chefs [index].SetNew (true);
					chefsUnlocked.Add (index);
				}
				anySkip++;
			}
		}

		// Each reward is treated as one level gained this round, so subtracting their count gives
		// the level the round started at; the label shows it one-based.
		int level = GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content - rewards.Count;
		// Mathf.Min clamps the level to the last lvlXP entry, so levels past the table reuse its
		// final threshold.
		float startXp = (float)initialXP / (float)GeneralStats.lvlXP[Mathf.Min(GeneralStats.lvlXP.Length - 1, level)];

		levelBar.fillAmount = startXp;

		levelBarText.text = Localization.GetText ("clienchefs", 1) + " " + (level+1);

		animIndex = 0;

		if (lvlAnims == null) {
			lvlAnims = new List<AnimInfo> ();
		} 
		lvlAnims.Clear ();





		int echecs = initialXP;
		// Builds rewards.Count + 1 segments: one per level crossed, each filling to 1, and a last
		// one ending at the zone's current XP. Example: 1 reward, zone level 3, lvlXP[2] = 100,
		// lvlXP[3] = 200, initialXP = 80, current XP = 50. Segment one runs from 0.8 to 1 with 20
		// XP; segment two runs from 0 to 0.25 with 50.
		while (lvlAnims.Count <= rewards.Count) {
			
			AnimInfo ai = new AnimInfo ();

			int lvli = GeneralStats.zonesLevel.prefs [GeneralStats.actualScenario.content].content - (rewards.Count - lvlAnims.Count);

			ai.startPercent = (float)echecs / (float)GeneralStats.lvlXP [Mathf.Min(GeneralStats.lvlXP.Length - 1, lvli)];
			ai.finalPercent = rewards.Count > lvlAnims.Count ? 1f :(float)GeneralStats.zonesActualXP.prefs [GeneralStats.actualScenario.content].content / (float)GeneralStats.lvlXP [Mathf.Min(GeneralStats.lvlXP.Length - 1, GeneralStats.zonesLevel.prefs [GeneralStats.actualScenario.content].content)];
			// merki is the XP this segment covers: what was missing to finish the level, or the
			// current XP minus the start in the last segment.
			int merki = rewards.Count > lvlAnims.Count ?  GeneralStats.lvlXP [Mathf.Min(GeneralStats.lvlXP.Length - 1, lvli)] - echecs :  GeneralStats.zonesActualXP.prefs [GeneralStats.actualScenario.content].content - echecs;
			int toDiv = merki;

			int counter = 0;
			ai.heartsQty = new int[3];
			// Hands out XP one unit at a time, cycling over the three clients and skipping any
			// whose served count is used up. Each unit adds heartsScale hearts to that client.
			while (toDiv > 0) {
				if (clientsServedAux [counter] > 0) {
					clientsServedAux [counter]--;
					ai.heartsQty [counter]+= heartsScale;
					toDiv--;
				}
				counter = (counter + 1) % clientsServedAux.Length;
			}
			ai.heartsQtyTotal = ai.heartsQty [0] + ai.heartsQty [1] + ai.heartsQty [2];
			// This is the bar advance per heart; a segment with no hearts gets 1, since
			// ClosedPopup skips its animation.
			ai.heartPercentValue = (ai.heartsQtyTotal > 0) ? (ai.finalPercent - ai.startPercent) / ai.heartsQtyTotal : 1;

			lvlAnims.Add (ai);
			// Only the first segment starts part-way; later ones start from an empty bar.
			echecs = 0;
		}
	}

	public void EnterPanel(){
		if(!gameObject.activeSelf)
			gameObject.SetActive (true);

		ClosedPopup ();
	}

	public void ClosedPopup(){
		if (!gameObject.activeSelf)
			return;

		// Each call plays one segment: the bar is reset to its start, and one heart animation per
		// client is launched, staggered by startAnimDelay.
		if(lvlAnims.Count > animIndex){
			levelBar.fillAmount = lvlAnims [animIndex].startPercent;
			heartsController.ResetBar ();
			int level = GeneralStats.zonesLevel.prefs[GeneralStats.actualScenario.content].content - (rewards.Count - animIndex);
			levelBarText.text = Localization.GetText ("clienchefs", 1) + " " + (level+1);
			if (lvlAnims [animIndex].heartsQtyTotal > 0) {
				for(int i = 0; i < lvlAnims [animIndex].heartsQty.Length; i++){
					StartCoroutine (heartsController.StartAnim (clientsExp [i].transform.position, lvlAnims [animIndex].heartsQty [i], lvlAnims [animIndex].heartPercentValue, i * startAnimDelay));
				}
				animIndex++;
			} else {
				animIndex++;
				NextAnim ();
			}

		} else {
			CheckChefs ();
		}
	}

	public void NextAnim(){
		// animIndex has already advanced, so animIndex - 1 is the segment just played and its
		// reward belongs to the level it completed. After the last segment there is no such
		// reward, and the chain moves on to chef unlocks.
		if (rewards.Count > animIndex - 1) {
			rateUs = true;
			// Type 0 maps an ingredient objective to a popup index, 1 an extra by its index, 2 a
			// shake milestone, and 3 coins or gems by quantity.
			switch (rewards [animIndex - 1].type) {
			case 0:
				switch (((QuestController.Objective)rewards [animIndex - 1].index)) {
				case QuestController.Objective.Tomato:
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (6, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Letuce:
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (4, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Cheese:
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (3, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Egg:
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (2, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Beacon:
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (5, GeneralStats.actualScenario.content);
					break;
				case QuestController.Objective.Onion:
					QuestController.instance.ingredientPopup.PreparePopupForIngredient (8, GeneralStats.actualScenario.content);
					break;

				}
				break;

			case 1:
				switch (rewards [animIndex - 1].index) {
				
				case 1: 
					QuestController.instance.ingredientPopup.PreparePopupForExtra (1, GeneralStats.actualScenario.content);
					break;
				case 0: 
					QuestController.instance.ingredientPopup.PreparePopupForExtra (0, GeneralStats.actualScenario.content);
					break;
				case 2: 
					QuestController.instance.ingredientPopup.PreparePopupForExtra (2, GeneralStats.actualScenario.content);
					break;
				}
				break;

			case 2:
				QuestController.instance.ingredientPopup.PreparePopupForShake (Cooking.milestonesShake [rewards [animIndex - 1].index], rewards [animIndex - 1].sirup, rewards [animIndex - 1].cream, rewards [animIndex - 1].index);
				break;

			case 3: 
				QuestController.instance.coinsPopup.PrepareFor (rewards [animIndex - 1].gems == false, rewards [animIndex - 1].qty);
				break;
			}
				
		} else {
			CheckChefs ();
		}


	}

	public void ClosedChefPopup(){
		CheckChefs ();
	}

	public void CheckChefs(){
		// Shows the most recently queued chef and removes it; ClosedChefPopup calls back here, so
		// every queued chef is shown before EndAnim.
		if (chefsUnlocked.Count > 0) {
			rateUs = true;
			QuestController.instance.skinPopup.PrepareForChef (chefsUnlocked [chefsUnlocked.Count - 1]);
			chefsUnlocked.RemoveAt (chefsUnlocked.Count - 1);
		} else {
			EndAnim ();
		}
	}

	private void EndAnim(){
		// rateUs is set only when a reward or chef popup appeared, and it is cleared so the prompt
		// is considered once per summary.
		if (rateUs) {
			rateUs = false;
			if (GeneralStats.claimedChests.content >= 3 && GeneralStats.showRateUs.content == true
				&& GeneralStats.rateUsShowed.content == false) {
				SkinsController.instance.rateUsPopup.Prepare (true, "newChef");
			}
		}

		// The doubling video is offered only when an ad is ready and no doubling has been done for
		// this summary.
		videoButton.SetActive (Hedron.Publi.ready && !doubleDone);
		continueButton.SetActive (true);
	}

	public void Back(){
		GameControl.instance.ExitClienchefsPanel ();
		if(!GeneralStats.firstGameDone.content)
			GeneralStats.firstGameDone.SetValue (true, false);
		else if(Hedron.Publi.ShowInterstitial ()){
			StaticAnalytics.SeenInterstitial ("gameOver");
		}
	}

	public void Video(){
		if (Hedron.Publi.ready) {
			Hedron.Publi.ShowRewardedAd (PubliCallback, delegate {
				Veil.instance.ActiveVeilWithTimer (5f);
			},  delegate {
				Veil.instance.DisableVeil ();
			} );
		}
	}

	public void PubliCallback(){
		StaticAnalytics.SeenVideo ("doubleClients", totalXPgiven);
		List<Cooking.Reward> aux;
		// startlvl holds the zone's XP read before ManageXP adds totalXPgiven again; the replay
		// uses it as the starting XP with aux as its rewards.
		int startlvl = GeneralStats.zonesActualXP.prefs [GeneralStats.actualScenario.content].content;
		Cooking.instance.ManageXP (totalXPgiven, out aux);
		for (int i = 0; i < clientsServed.Length; i++) {
			GeneralStats.chefs [GeneralStats.actualScenario.content * 4 + i].AddProgress (clientsServed [i]);
		}
		ChefsUI.RefreshAll (GeneralStats.actualScenario.content);
		PrepareFor (startlvl, aux, clientsServed, totalXPgiven, true);
		EnterPanel ();
	}



	/// <summary>
	/// One bar segment: the fill it starts and ends at, the hearts per client, their total, and the
	/// fill each heart adds.
	/// </summary>
	struct AnimInfo{
		public float startPercent;
		public float finalPercent;
		public int[] heartsQty;
		public int heartsQtyTotal;
		public float heartPercentValue;
	}
}
