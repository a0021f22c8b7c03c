using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A round in the current restaurant. It lives on the round's root object (game), so it only runs
/// while a round is shown. The restaurant's three cooks other than the equipped one come as clients
/// one after another; each order served or failed is kept until the quests have read it.
/// </summary>
public class Cooking : MonoBehaviour {
	public static Cooking instance;

	/// <summary>
	/// The colour set of each milestone shake, colours 0 red, 1 blue, 2 yellow, 3 white, -1 none.
	/// </summary>
	public static int[][] milestonesShake = new int[][] {
		new int[] { 0, -1, -1, -1 },	// red
		new int[] { 2, -1, -1, -1 },	// yellow
		new int[] { 1, -1, -1, -1 },	// blue
		new int[] { 0, 2, -1, -1 },		// orange
		new int[] { 1, 2, -1, -1 },		// green
		new int[] { 0, 1, -1, -1 },		// purple
		new int[] { 0, 1, 2, -1 },		// brown
		new int[] { 0, 3, -1, -1 },		// white and red
		new int[] { 2, 3, -1, -1 },		// white and yellow
		new int[] { 1, 3, -1, -1 },		// white and blue
		new int[] { 0, 2, 3, -1 },		// white and orange
		new int[] { 1, 2, 3, -1 },		// white and green
		new int[] { 0, 1, 3, -1 },		// white and purple
		new int[] { 0, 1, 2, 3 },		// white and brown
		new int[] { 3, -1, -1, -1 }		// white
	};

	/// <summary>
	/// One reward a level: type 0 ingredient (index an Objective), 1 extra, 2 the next locked
	/// milestone shake, 3 coins or gems. Past the table each level pays coins.
	/// </summary>
	static readonly Reward[] levelRewards = new Reward[] {
		new Reward { type = 0, index = (int)QuestController.Objective.Letuce },
		new Reward { type = 3, qty = 100 },
		new Reward { type = 1, index = 0 },
		new Reward { type = 0, index = (int)QuestController.Objective.Tomato },
		new Reward { type = 2 },
		new Reward { type = 3, qty = 3, gems = true },
		new Reward { type = 0, index = (int)QuestController.Objective.Onion },
		new Reward { type = 1, index = 1 },
		new Reward { type = 0, index = (int)QuestController.Objective.Beacon },
		new Reward { type = 2 },
		new Reward { type = 0, index = (int)QuestController.Objective.Egg },
		new Reward { type = 1, index = 2 }
	};
	const int coinsPastTable = 250;

	public GameObject game;
	public PausePopup pause;
	public Transform clientsParent;
	public Vector2 clientStart = new Vector2 (-6f, 1f);
	public Vector2 clientEnd = new Vector2 (0f, 1f);
	public float roundTime = 60f;
	public float clientPatience = 20f;
	public float veryAngryPercent = 0.1f;
	public float clientInterval = 0.5f;
	public int baseTip = 10;
	public float baseTimeAdded = 2f;

	private List<Order> orders = new List<Order> ();
	private bool running;
	private float timeLeft;
	private int tips;
	private int gems;
	private int[] clientsServed = new int[4];
	private List<int> clientSlots = new List<int> ();
	private int nextClient;
	private int clientSlot;
	private ClientController client;
	private Order current;
	private float nextClientTimer;

	void Awake(){
		instance = this;
	}

	/// <summary>
	/// The round's clients are the restaurant's cooks other than the equipped one, in slot order.
	/// </summary>
	public void StartGame(){
		orders.Clear ();
		running = true;
		timeLeft = roundTime;
		tips = 0;
		gems = 0;
		clientsServed = new int[4];
		clientSlots.Clear ();
		int equipped = GeneralStats.chefsEquipped.prefs [GeneralStats.actualScenario.content].content;
		for (int i = 0; i < 4; i++) {
			if (i != equipped)
				clientSlots.Add (i);
		}
		nextClient = 0;
		nextClientTimer = 0f;
		Time.timeScale = 1f;
		GameControl.instance.puntuacionText.text = "0";
		GameControl.instance.timeAddedText.text = string.Empty;
		GameControl.instance.gameTimeText.text = "" + Mathf.CeilToInt (timeLeft);
	}

	void Update(){
		if (!running)
			return;

		timeLeft -= Time.deltaTime;
		GameControl.instance.gameTimeText.text = "" + Mathf.CeilToInt (Mathf.Max (0f, timeLeft));

		if (client == null) {
			nextClientTimer -= Time.deltaTime;
			if (nextClientTimer <= 0f)
				NextClient ();
		} else {
			current.leftClientTime -= Time.deltaTime;
			float patience = current.leftClientTime / current.totalClientTime;
			if (patience <= 0f) {
				current.leftClientTime = 0f;
				current.finished = false;
				orders.Add (current);
				ClientLeaves ();
			} else if (patience < veryAngryPercent && client.state != ClientController.ClientState.VeryAngry) {
				client.StartVeryAngry ();
			} else if (patience < GameOverUI.angryClientPercent && client.state == ClientController.ClientState.Normal) {
				client.StartAngry ();
			}
		}

		if (timeLeft <= 0f)
			EndRound ();
	}

	void NextClient(){
		clientSlot = clientSlots [nextClient % clientSlots.Count];
		nextClient++;
		GameObject go = Instantiate<GameObject> (GameControl.instance.characterPrefs [GeneralStats.actualScenario.content * 4 + clientSlot], clientsParent);
		// The client's script reads its cook in Awake, which waits until the object is active again.
		go.SetActive (false);
		client = go.AddComponent<ClientController> ();
		client.character = go.GetComponent<ChefController> ();
		go.SetActive (true);
		client.SetEndAndInitial (clientStart, clientEnd);
		client.SetPosition (0f);
		client.Show ();
		current = new Order ();
		current.totalClientTime = clientPatience;
		current.leftClientTime = clientPatience;
	}

	/// <summary>
	/// Hands the current client the order made in the kitchen. A served client pays tips (more with
	/// more patience left), gems when served on fire (more with the gems upgrade), and adds time.
	/// </summary>
	public bool Serve(Order order){
		if (!running || client == null)
			return false;

		order.finished = true;
		order.totalClientTime = current.totalClientTime;
		order.leftClientTime = current.leftClientTime;
		orders.Add (order);
		clientsServed [clientSlot]++;

		float patience = order.leftClientTime / order.totalClientTime;
		tips += Mathf.RoundToInt (baseTip * (1f + 0.2f * GeneralStats.tipsUpgradeLvl.content) * (0.5f + patience));
		if (order.onFire)
			gems += 1 + GeneralStats.gemsUpgradeLvl.content;
		float added = baseTimeAdded + GeneralStats.timeUpgradeLvl.content;
		timeLeft += added;
		GameControl.instance.timeAddedText.text = "+" + added + "s";
		GameControl.instance.timeAddedTimer = 1.5f;
		GameControl.instance.puntuacionText.text = "" + tips;
		GameControl.instance.chef.ActivateFire (order.onFire);
		client.ToNormal ();
		ClientLeaves ();
		return true;
	}

	void ClientLeaves(){
		client.Hide ();
		StartCoroutine (RemoveClient (client.gameObject));
		client = null;
		nextClientTimer = clientInterval;
	}

	IEnumerator RemoveClient(GameObject go){
		yield return new WaitForSeconds (0.5f);
		Destroy (go);
	}

	/// <summary>
	/// Time up: pays the round, gives the client cooks their progress and the restaurant its XP (one
	/// per client served), then hands on to the quests, the clients' summary and the results.
	/// </summary>
	void EndRound(){
		running = false;
		int restaurant = GeneralStats.actualScenario.content;
		int finished = 0;
		for (int i = 0; i < orders.Count; i++) {
			if (orders [i].finished)
				finished++;
		}
		int failed = orders.Count - finished;
		GeneralStats.ordersCompleted.Add (finished);
		if (finished > GeneralStats.totalRecord.content)
			GeneralStats.totalRecord.SetValue (finished, false);
		GeneralStats.AddCoins (tips);
		GeneralStats.AddHardCoins (gems);

		int xp = 0;
		for (int i = 0; i < clientsServed.Length; i++) {
			GeneralStats.chefs [restaurant * 4 + i].AddProgress (clientsServed [i]);
			xp += clientsServed [i];
		}
		int initialXP = GeneralStats.zonesActualXP.prefs [restaurant].content;
		List<Reward> rewards;
		ManageXP (xp, out rewards);

		QuestController.instance.EndGame (tips, gems);
		GameControl.instance.clienchefsPanel.PrepareFor (initialXP, rewards, clientsServed, xp);
		GameControl.instance.gameOverPanel.Show (finished, failed, tips, gems);
		GameControl.instance.status = GameControl.GameStatus.gameOver;
		GameControl.instance.chef.ActivateFire (false);
		GameControl.instance.EndGame ();
	}

	/// <summary>
	/// A round left or ended: its clients go, and a left round's orders count for nothing.
	/// </summary>
	void OnDisable(){
		if (running) {
			running = false;
			orders.Clear ();
		}
		Time.timeScale = 1f;
		client = null;
		for (int i = clientsParent.childCount - 1; i >= 0; i--) {
			Destroy (clientsParent.GetChild (i).gameObject);
		}
	}

	public void Pause(){
		Time.timeScale = 0f;
		pause.gameObject.SetActive (true);
	}

	/// <summary>
	/// Adds XP to the current restaurant level by level against lvlXP, with one reward for each
	/// level gained; the unlocks and coins the rewards stand for are given here.
	/// </summary>
	public void ManageXP(int xp, out List<Reward> rewards){
		int restaurant = GeneralStats.actualScenario.content;
		rewards = new List<Reward> ();
		int actualXP = GeneralStats.zonesActualXP.prefs [restaurant].content + xp;
		int level = GeneralStats.zonesLevel.prefs [restaurant].content;
		while (actualXP >= GeneralStats.lvlXP [Mathf.Min (GeneralStats.lvlXP.Length - 1, level)]) {
			actualXP -= GeneralStats.lvlXP [Mathf.Min (GeneralStats.lvlXP.Length - 1, level)];
			rewards.Add (GiveReward (restaurant, level));
			level++;
		}
		GeneralStats.zonesActualXP.prefs [restaurant].SetValue (actualXP, false);
		GeneralStats.zonesLevel.prefs [restaurant].SetValue (level, false);
	}

	Reward GiveReward(int restaurant, int level){
		Reward reward = level < levelRewards.Length ? levelRewards [level].Copy () : new Reward { type = 3, qty = coinsPastTable };
		if (reward.type == 2) {
			reward.index = NextLockedShake ();
			if (reward.index < 0) {
				reward = new Reward { type = 3, qty = coinsPastTable };
			} else {
				reward.cream = reward.index == 12;
				reward.sirup = reward.index == 13;
				GeneralStats.unlockedShakeState.prefs [reward.index].SetValue (1, false);
			}
		}
		switch (reward.type) {
		case 0:
			GeneralStats.unlockedZoneIngredients [restaurant].prefs [IngredientId ((QuestController.Objective)reward.index) - 2].SetValue (1, false);
			break;
		case 3:
			if (reward.gems)
				GeneralStats.AddHardCoins (reward.qty);
			else
				GeneralStats.AddCoins (reward.qty);
			break;
		}
		return reward;
	}

	int NextLockedShake(){
		for (int i = 0; i < milestonesShake.Length; i++) {
			if (GeneralStats.unlockedShakeState.prefs [i].content <= 0)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Burger ingredient ids: 2 egg, 3 cheese, 4 lettuce, 5 bacon, 6 tomato, 7 meat, 8 onion.
	/// </summary>
	static int IngredientId(QuestController.Objective ingredient){
		switch (ingredient) {
		case QuestController.Objective.Egg: return 2;
		case QuestController.Objective.Cheese: return 3;
		case QuestController.Objective.Letuce: return 4;
		case QuestController.Objective.Beacon: return 5;
		case QuestController.Objective.Tomato: return 6;
		case QuestController.Objective.Meat: return 7;
		default: return 8;
		}
	}

	public List<Order> GetLastOrders(){
		return orders;
	}

	public void EraseOrders(){
		orders.Clear ();
	}

	public List<int> UnlockedShakesIndex(){
		List<int> unlocked = new List<int> ();
		for (int i = 0; i < milestonesShake.Length; i++) {
			if (GeneralStats.unlockedShakeState.prefs [i].content > 0)
				unlocked.Add (i);
		}
		return unlocked;
	}

	/// <summary>
	/// What the player made for one client: burger ingredients by id, the shake's colours, extra,
	/// sirup and topping (-1 none), and whether it was served on fire.
	/// </summary>
	public class Order {
		public bool finished;
		public List<int> burguerSequence = new List<int> ();
		public int color1 = -1;
		public int color2 = -1;
		public int color3 = -1;
		public int color4 = -1;
		public int extraAdded = -1;
		public int siropeAdded = -1;
		public int toppingAdded = -1;
		public bool onFire;
		public bool onFireFinished;
		public float leftClientTime;
		public float totalClientTime;
	}

	public class Reward {
		public int type;
		public int index;
		public bool sirup;
		public bool cream;
		public bool gems;
		public int qty;

		public Reward Copy(){
			return (Reward)MemberwiseClone ();
		}
	}
}
