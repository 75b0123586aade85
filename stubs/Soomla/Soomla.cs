// Stand-in for the Soomla Store SDK (Soomla, Soomla.Store): the catalogue from IStoreAssets, balances kept in memory, virtual purchases spend for real, market purchases go unpaid unless a test pays.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla {
	public static class SoomlaUtils {
		public static void LogError(string tag, string message) { Debug.LogError("SOOMLA " + tag + " " + message); }
	}
}

namespace Soomla.Store {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem {
		public string ItemId { get; private set; }
		/// <summary>
		/// Name and description are dropped here; Soomla's VirtualItem keeps them as Name and
		/// Description.
		/// </summary>
		protected VirtualItem(string name, string description, string itemId) { ItemId = itemId; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem {
		public PurchaseType PurchaseType;
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) {}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem {
		public int CurrencyAmount;
		public string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
	}

	public abstract class VirtualGood : PurchasableVirtualItem {
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {}
	}

	/// <summary>Owned once, for good.</summary>
	public class LifetimeVG : VirtualGood {
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {}
	}

	public class SingleUseVG : VirtualGood {
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {}
	}

	/// <summary>Buying it gives GoodAmount of the SingleUseVG GoodItemId.</summary>
	public class SingleUsePackVG : VirtualGood {
		public string GoodItemId;
		public int GoodAmount;
		public SingleUsePackVG(string goodItemId, int goodAmount, string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { GoodItemId = goodItemId; GoodAmount = goodAmount; }
	}

	public class VirtualCategory {}

	public abstract class PurchaseType {}

	public class MarketItem {
		public string ProductId;
		public double Price;
		public MarketItem(string productId, double price) { ProductId = productId; Price = price; }
	}

	/// <summary>Bought with real money through the market.</summary>
	public class PurchaseWithMarket : PurchaseType {
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) : this(new MarketItem(productId, price)) {}
		public PurchaseWithMarket(MarketItem marketItem) { MarketItem = marketItem; }
	}

	/// <summary>Bought with Amount of the virtual item TargetItemId (a currency).</summary>
	public class PurchaseWithVirtualItem : PurchaseType {
		public string TargetItemId;
		public int Amount;
		public PurchaseWithVirtualItem(string targetItemId, int amount) { TargetItemId = targetItemId; Amount = amount; }
	}

	public static class StoreEvents {
		public static Action<int> OnUnexpectedStoreError = delegate {};
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate {};
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate {};
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate {};
	}

	public static class SoomlaStore {
		/// <summary>Error codes passed to StoreEvents.OnUnexpectedStoreError.</summary>
		internal const int ERROR_GENERAL = 0, ERROR_PURCHASE_FAIL = 3;
		/// <summary>For tests only: when true, a market purchase is paid and the item given. Nothing in the game or the host sets it.</summary>
		public static bool MarketPaysForTests;

		internal static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();
		internal static bool initialized;

		public static bool Initialize(IStoreAssets assets) {
			if (initialized) { SoomlaUtils.LogError("SoomlaStore", "SoomlaStore is already initialized. You can't initialize it twice!"); return false; }
			// GetCategories is never read in this stub, while Soomla loads the categories into its
			// store info as well.
			foreach (VirtualCurrency c in assets.GetCurrencies()) items[c.ItemId] = c;
			foreach (VirtualCurrencyPack p in assets.GetCurrencyPacks()) items[p.ItemId] = p;
			foreach (VirtualGood g in assets.GetGoods()) items[g.ItemId] = g;
			initialized = true;
			Debug.Log("Soomla: store initialized, version " + assets.GetVersion() + ", " + items.Count + " items");
			return true;
		}

		public static void StartIabServiceInBg() { Debug.Log("Soomla: billing service started in the background (no market here)"); }
	}

	public static class StoreInventory {
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		static StoreInventory() { Engine.OnReset += () => balances.Clear(); }

		/// <summary>
		/// An unknown id or an uninitialized store is logged and gives null, so GetItemBalance
		/// answers 0 and GiveItem does nothing; Soomla's StoreInventory throws
		/// VirtualItemNotFoundException for an unknown id.
		/// </summary>
		static VirtualItem Find(string itemId) {
			VirtualItem item;
			if (!SoomlaStore.initialized) SoomlaUtils.LogError("StoreInventory", "SoomlaStore is not initialized");
			else if (itemId != null && SoomlaStore.items.TryGetValue(itemId, out item)) return item;
			else SoomlaUtils.LogError("StoreInventory", "Couldn't find virtual item with itemId: " + itemId);
			return null;
		}

		public static int GetItemBalance(string itemId) {
			if (Find(itemId) == null) return 0;
			int b;
			return balances.TryGetValue(itemId, out b) ? b : 0;
		}

		public static void GiveItem(string itemId, int amount) {
			VirtualItem item = Find(itemId);
			if (item != null) Give(item, amount);
		}

		public static void BuyItem(string itemId) {
			PurchasableVirtualItem item = Find(itemId) as PurchasableVirtualItem;
			if (item == null) {
				if (SoomlaStore.initialized) StoreEvents.OnUnexpectedStoreError(SoomlaStore.ERROR_GENERAL);
				return;
			}
			if (item is LifetimeVG && GetItemBalance(itemId) > 0) { Debug.Log("Soomla: " + itemId + " is already owned"); return; }
			PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
			if (market != null) {
				if (!SoomlaStore.MarketPaysForTests) {
					Debug.Log("Soomla: market purchase of " + itemId + " (" + market.MarketItem.ProductId + ", " + market.MarketItem.Price.ToString(System.Globalization.CultureInfo.InvariantCulture) + ") not paid; nothing given");
					return;
				}
				Debug.Log("Soomla: market purchase of " + itemId + " (" + market.MarketItem.ProductId + ", " + market.MarketItem.Price.ToString(System.Globalization.CultureInfo.InvariantCulture) + ") paid");
				StoreEvents.OnMarketPurchase(item, "", new Dictionary<string, string>());
				Give(item, 1);
				StoreEvents.OnItemPurchased(item, "");
				return;
			}
			PurchaseWithVirtualItem withItem = (PurchaseWithVirtualItem)item.PurchaseType;
			VirtualItem target = Find(withItem.TargetItemId);
			if (target == null) { StoreEvents.OnUnexpectedStoreError(SoomlaStore.ERROR_GENERAL); return; }
			int have = GetItemBalance(target.ItemId);
			if (have < withItem.Amount) {
				SoomlaUtils.LogError("StoreInventory", "Insufficient funds: buying " + itemId + " needs " + withItem.Amount + " " + target.ItemId + ", have " + have);
				StoreEvents.OnUnexpectedStoreError(SoomlaStore.ERROR_PURCHASE_FAIL);
				return;
			}
			Give(target, -withItem.Amount);
			Give(item, 1);
			Debug.Log("Soomla: bought " + itemId + " for " + withItem.Amount + " " + target.ItemId);
			StoreEvents.OnItemPurchased(item, "");
		}

		/// <summary>Adds to a balance: a currency pack gives its currency, a pack of goods gives its goods, a lifetime good is owned at most once.</summary>
		static void Give(VirtualItem item, int amount) {
			VirtualCurrencyPack pack = item as VirtualCurrencyPack;
			if (pack != null) { GiveItem(pack.CurrencyItemId, pack.CurrencyAmount * amount); return; }
			SingleUsePackVG goods = item as SingleUsePackVG;
			if (goods != null) { GiveItem(goods.GoodItemId, goods.GoodAmount * amount); return; }
			int old;
			balances.TryGetValue(item.ItemId, out old);
			int now = Math.Max(0, old + amount);
			if (item is LifetimeVG) now = Math.Min(now, 1);
			balances[item.ItemId] = now;
			// Only a currency raises a balance event here; Soomla also raises OnGoodBalanceChanged
			// when the balance of a good changes.
			if (item is VirtualCurrency) StoreEvents.OnCurrencyBalanceChanged((VirtualCurrency)item, now, now - old);
		}
	}
}
