/*
 * Sets up in-app purchasing through Unity IAP for the coin packs and the restaurant pack, and
 * keeps a static dictionary of the products the store reports as available. Start registers the
 * product IDs and starts initialization. OnInitialized fills the dictionary, and the Buy and price
 * helpers look SKUs up in it, so they return false or an empty string until that has happened. A
 * finished transaction goes through ProcessPurchase to ProcessMoney, which matches the SKU,
 * credits currency or unlocks restaurants, refreshes the UI and reports the receipt to analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Hedron;

public class Purchases : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Assigned in Start, which runs before the store can call back.
    /// </summary>
    public static Purchases instance;

    /// <summary>
    /// Index i is the pack number, and its SKU is the prefix followed by i. Start registers
    /// products from these array lengths and ProcessMoney matches against them, so adding an entry
    /// adds a pack.
    /// </summary>
    public static readonly int[] hardCoinsQty = {10, 60, 150};
    public static readonly int[] softCoinsQty = { 5000, 30000, 75000 };

    /// <summary>
    /// Null until OnInitialized runs; keyed by product definition ID and holding only products
    /// whose availableToPurchase was true.
    /// </summary>
    public static Dictionary<string, Product> products;
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    private bool m_PurchaseInProgress;
    Selectable m_InteractableSelectable;
    
    public const string hardCoinsPrefix = "kawaiikitchen.hardcoins";
    public const string softCoinsPrefix = "kawaiikitchen.softcoins";

    /// <summary>
    /// Set by ProcessPurchase before ProcessMoney runs, so the ProcessPurchaseReceipt calls there
    /// report the current transaction.
    /// </summary>
    PurchaseEventArgs lastPurchase;


//Purchase handling


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
		// Store the controller & extensions
		m_Controller = controller;
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

		products = new Dictionary<string, Product>();

		foreach (Product product in controller.products.all)
        {
            if (product.availableToPurchase)
            {
                // Dictionary.Add throws on a repeated key, so each product ID must appear only
                // once.
                products.Add(product.definition.id, product);
            }
        }

		Recheck();
    }

    public void Recheck()
    {
		// Does nothing until the products are loaded and SaveCentral is initialized.
		if (products == null) return;
		if (!SaveCentral.initialized) return;

		foreach (KeyValuePair<string, Product> _product in products)
		{
			// Any product holding a receipt is enough to switch the no-ads preference on.
			if (_product.Value.hasReceipt)
			{
				if (!Publi.noadsPref.content)
					Publi.noadsPref.SetValue(true); //This will apply elsewhere.
			}
		}
	}



    /// <summary>
    /// Returns true when the SKU matched a coin pack or the restaurant pack. For example, the
    /// hard-coin prefix followed by 2 credits hardCoinsQty[2] = 150 and logs "gems_2".
    /// </summary>
    bool ProcessMoney(string _sku, PurchaseEventArgs e)
    {
		bool purchase = false;

		int packsOfHardCoins = hardCoinsQty.Length;

		for (int i = 0; i < packsOfHardCoins; i++)
		{
			if (_sku == hardCoinsPrefix + i)
			{
				StaticAnalytics.Got("Market", "gems_" + i, GeneralStats.TotalOrders());
				GeneralStats.AddHardCoins(hardCoinsQty[i]);
				QuestController.instance.EvaluateAchievements();
				QuestController.instance.RefreshAchievementsPanel();
				purchase = true;
				ProcessPurchaseReceipt(lastPurchase, "HardCoin", "Store");

				// The animation runs only while a StoreController exists. Its first argument is 1
				// for hard coins and 0 for soft coins.
				if (StoreController.instance != null)
					StoreController.instance.coinsController.StartAnim(1, StoreController.instance.hardCoinsQty[i].transform.position, hardCoinsQty[i]);
			}
		}

		int packsOfSoftCoins = softCoinsQty.Length;

		for (int i = 0; i < packsOfSoftCoins; i++)
		{
			if (_sku == softCoinsPrefix + i)
			{
				StaticAnalytics.Got("Market", "coins_" + i, GeneralStats.TotalOrders());
				GeneralStats.AddCoins(softCoinsQty[i]);
				QuestController.instance.EvaluateAchievements();
				QuestController.instance.RefreshAchievementsPanel();
				purchase = true;
				ProcessPurchaseReceipt(lastPurchase, "SoftCoin", "Store");

				if (StoreController.instance != null)
					StoreController.instance.coinsController.StartAnim(0, StoreController.instance.coinsQty[i].transform.position, softCoinsQty[i]);
			}
		}


		switch (_sku)
		{

			case "kawaiikitchen.scenariopack":
				purchase = true;
				StaticAnalytics.Got("Market", "all_restaurants", GeneralStats.TotalOrders());
				// Goes over restaurants 0 to 4.
				for (int r = 0; r < 5; r++)
				{
					// Reads the unlocked flag before it is set, so firstScenarioOpen is cleared
					// only for restaurants that were still locked.
					if (!GeneralStats.unlockedRestaurants.prefs[r].content)
						GeneralStats.firstScenarioOpen.prefs[r].SetValue(false);
					GeneralStats.unlockedRestaurants.prefs[r].SetValue(true);

					// Restaurant 0 is skipped. For r = 1 to 4 this evaluates objectives 45 to 48
					// and sets tutorial quests 52 to 55 to progress 1.
					if(r != 0)
					{
						QuestController.instance.EvaluateQuests(0, 0, (QuestController.Objective)(r + 44));
						QuestController.QuestTemplate q = QuestController.instance.GetTutorialQuestWithID(r + 51);
						q.progress.SetValue(1);
					}
				}

				QuestController.instance.LoadQuests();
				QuestController.instance.RefreshMissionsPanel();
				QuestController.instance.PrepareAnim();
				QuestController.instance.DoAnim();
				MainMenuController.instance.EnableButtons();
				GameControl.instance.chef.SetLocked(false);
				GameControl.panelVeilActive = false;
				GameControl.instance.RefreshLockedPanels();
				SkinsController.instance.RefreshPanels();
				MainMenuController.instance.RefreshLocked();
				ProcessPurchaseReceipt(lastPurchase, "ScenarioPack", "Store");
			break;
		}

		// Runs after every SKU, matched or not, to rebuild the store view.
		StoreController.instance.Initialize();
		return purchase;
	}

    /// <summary>
    /// Any exception from ProcessMoney is caught and ignored. The no-ads preference is set on every
    /// purchase, and returning Complete tells the store the transaction is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
		lastPurchase = e;
		m_PurchaseInProgress = false;
		bool recognized = false;

		//General IAP handling

		if (!recognized)
		{
			try
			{
				recognized = recognized || ProcessMoney(e.purchasedProduct.definition.id, e);
			}
			catch { }
		}

		if (!Publi.noadsPref.content)
			Publi.noadsPref.SetValue(true); //This will apply elsewhere.

		return PurchaseProcessingResult.Complete;
	}


	/// <summary>
	/// The public field names match the keys of the receipt JSON, so JsonUtility can fill them by
	/// name.
	/// </summary>
	public class Receipt
	{
		public string Store;
		public string TransactionID;
		public string Payload;

		public Receipt()
		{
			Store = TransactionID = Payload = string.Empty;
		}
		public Receipt(string store, string transactionID, string payload)
		{
			Store = store;
			TransactionID = transactionID;
			Payload = payload;
		}
	}

	/// <summary>
	/// Filled from the Payload string of Receipt by matching the keys json and signature.
	/// </summary>
	public class PayloadAndroid
	{
		public string json;
		public string signature;

		public PayloadAndroid()
		{
			json = signature = string.Empty;
		}

		public PayloadAndroid(string _json, string _signature)
		{
			json = _json;
			signature = _signature;
		}
	}

	public void ProcessPurchaseReceipt(PurchaseEventArgs args, string _type, string _location)
    {
		var product = args.purchasedProduct;

		string receipt = product.receipt;

		string storeCurrency = product.metadata.isoCurrencyCode;
		// Converts the price to hundredths, truncated toward zero: 1.99 becomes 199.
		int storePrice = Decimal.ToInt32(product.metadata.localizedPrice * 100);

		string sku = product.definition.id;


		// Parses the receipt, then parses its Payload string as a second JSON object.
		Receipt objectReceipt = JsonUtility.FromJson<Receipt>(receipt);
		PayloadAndroid payloadAndroid = JsonUtility.FromJson<PayloadAndroid>(objectReceipt.Payload);

		StaticAnalytics.Purchase(sku, payloadAndroid.json, storeCurrency, _type, storePrice, _location, payloadAndroid.signature);
	}


    /// <summary>
    /// Only clears the in-progress flag. Nothing is credited.
    /// </summary>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        m_PurchaseInProgress = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                break;
            case InitializationFailureReason.NoProductsAvailable:
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                break;
            default:
                break;
        }
    }


    //Do the real money transaction!
	public void TryPurchase(string _s)
	{
		// Does nothing when the products are not loaded yet or the SKU was not available.
		if(products !=null)
			if (products.ContainsKey(_s))
				m_Controller.InitiatePurchase(products[_s]);
	}



    public void RestorePurchases()
    {
		// Uses the Apple extension obtained in OnInitialized, so it needs that call to have run
		// first.
		m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
    }



//Saying hello and posing questions...

	public void Start()
	{
		instance = this;
		var module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		var builder = ConfigurationBuilder.Instance(module);
		builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey("");

		// Coin packs are consumable, so they can be bought again. The restaurant pack is
		// non-consumable.
		for(int i = 0; i < hardCoinsQty.Length; i++)
			builder.AddProduct(hardCoinsPrefix + i, ProductType.Consumable);
		
		for(int i = 0; i < softCoinsQty.Length; i++)
			builder.AddProduct(softCoinsPrefix + i, ProductType.Consumable);
		
		//Inapps:
		builder.AddProduct("kawaiikitchen.scenariopack", ProductType.NonConsumable);

		// Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);

	}

	/// <summary>
	/// True means a purchase was started, not completed. The outcome arrives later in
	/// ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	public bool BuyHardCoins(int _pack)
	{
		string sku = hardCoinsPrefix + _pack;

		if (products != null)
		{
			if (products.ContainsKey(sku))
			{
				TryPurchase(sku);
				return true;
			}
		}

		return false;
	}

	public bool BuySoftCoins(int _pack)
	{
		string sku = softCoinsPrefix + _pack;

		if (products != null)
		{
			if (products.ContainsKey(sku))
			{
				TryPurchase(sku);
				return true;
			}
		}

		return false;
	}


	public bool Buy(string _sku)
	{
		if (products != null)
		{
			if (products.ContainsKey(_sku))
			{
				TryPurchase(_sku);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the store's localized price text, or an empty string when the pack is unknown or not
	/// loaded yet.
	/// </summary>
	public string GetHardCoinsPackPrice(int _pack)
	{
		string p = string.Empty;
		string sku = hardCoinsPrefix + _pack;

		if (products != null)
		{
			if (products.ContainsKey(sku))
			{
				p = products[sku].metadata.localizedPriceString;
			}
		}

		return p;
	}

	public string GetSoftCoinsPackPrice(int _pack)
	{
		string p = string.Empty;
		string sku = softCoinsPrefix + _pack;

		if (products != null)
		{
			if (products.ContainsKey(sku))
			{
				p = products[sku].metadata.localizedPriceString;
			}
		}

		return p;
	}

	public string GetPrice(string _sku)
	{
		string p = string.Empty;

		if (products != null)
		{
			if (products.ContainsKey(_sku))
			{
				p = products[_sku].metadata.localizedPriceString;
			}
		}

		return p;
	}

	/// <summary>
	/// Both callbacks are registered with the store but do nothing.
	/// </summary>
	private void OnTransactionsRestored(bool success) {}
	private void OnDeferred(Product item) {}
}
