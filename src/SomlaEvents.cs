/*
 * Wires UI buttons to Soomla store purchases and gifts of the items defined in FlowyStoreAssets,
 * and shows the current balances in a text field. Start makes sure the store is initialized,
 * starts the billing service and subscribes to store events, and OnDestroy removes the same
 * handlers. Each purchase or balance event, and the first Update, re-reads every balance through
 * UpdateInventory.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Soomla;
using Soomla.Store;

public class SomlaEvents : MonoBehaviour {

	public bool tryBuy;
	public Text uiText;

	protected int coins;
	protected int cash;
	protected bool inited;

	protected int continues;
	protected int no_ad;

	public void BuyAndroidTest(){
		StoreInventory.BuyItem(FlowyStoreAssets.ID_ANDROIDTEST);
	}

	public void Give10Coin(){
		StoreInventory.GiveItem(FlowyStoreAssets.CURRENCY_COIN.ItemId, 10);
	}

	public void BuyCashPack(){
		StoreInventory.BuyItem(FlowyStoreAssets.TEN_CASH_PACK.ItemId);
	}

	public void BuyContinue(){
		StoreInventory.BuyItem(FlowyStoreAssets.CONTINUE.ItemId);
	}

	public void BuyContinueCash(){
		StoreInventory.BuyItem(FlowyStoreAssets.CONTINUE_CASH.ItemId);
	}

	public void BuyNoAd(){
		StoreInventory.BuyItem(FlowyStoreAssets.NO_AD.ItemId);
	}

	public void UpdateInventory()
	{
		// Balances are read fresh from StoreInventory on each call, so these fields only mirror
		// the store's latest values.
		coins = StoreInventory.GetItemBalance(FlowyStoreAssets.ID_COIN);
		cash = StoreInventory.GetItemBalance(FlowyStoreAssets.ID_CASH);

		continues = StoreInventory.GetItemBalance(FlowyStoreAssets.VG_ID_CONTINUE);
		no_ad = StoreInventory.GetItemBalance(FlowyStoreAssets.NO_ADS_PRODUCT_ID);

		int android = StoreInventory.GetItemBalance(FlowyStoreAssets.ID_ANDROIDTEST);

		if(uiText != null)
		{
			// The first line assigns rather than appends, so the text is fully replaced on every
			// refresh.
			uiText.text = "coins: " + coins + "\n";
			uiText.text += "cash: " + cash + "\n";
			uiText.text += "continues: " + continues + "\n";
			uiText.text += "no Ad: " + no_ad + "\n";
			uiText.text += "androidPing: " + android + "\n";
		}
	}

	// Use this for initialization
	void Start () {
		// Runs the shared one-time store setup before this object makes any other store call.
		SoomlaStoreInit.CheckAndDoInit();

		/* Do it early as slow */
        SoomlaStore.StartIabServiceInBg();

		// Subscribed in Start and removed in OnDestroy.
		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnItemPurchased += OnItemPurchased;
		StoreEvents.OnCurrencyBalanceChanged += OnCurrencyBalanceChanged;


		UpdateInventory();
	}

	void OnDestroy()
	{
		StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		StoreEvents.OnItemPurchased -= OnItemPurchased;
		StoreEvents.OnCurrencyBalanceChanged -= OnCurrencyBalanceChanged;
	}

	void Update(){
		// Refreshes once more on the first frame, after Start has run.
		if(!inited)
		{
			inited = true;
			UpdateInventory();
		}
	}

	public void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("ONMARKETPURCHASE");
		}
		UpdateInventory();
	}

	public void OnItemPurchased(PurchasableVirtualItem pvi, string payload)
	{
		UpdateInventory();
	}

	public void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
	{
		UpdateInventory();
	}
}
