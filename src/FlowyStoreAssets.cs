using UnityEngine;

using Soomla.Store;

public class FlowyStoreAssets : IStoreAssets {
		/** Virtual Currencies **/

		public const string ID_COIN = "currency_coin";
		public const string ID_CASH = "currency_cash";

		public const string NO_ADS_PRODUCT_ID = "no_ads";
		public const string VG_ID_CONTINUE = "vg_continue";
		public const string VGPACK_ID_CONTINUE = "vgpack_continue";
		public const string ID_ANDROIDTEST = "android.test.purchased";


		public static VirtualCurrency CURRENCY_COIN = new VirtualCurrency(
						"Coin",
						"Coin currency/victory coin",
						ID_COIN
					);

		public static VirtualCurrency CURRENCY_CASH = new VirtualCurrency(
						"Cash",
						"Premium currency",
						ID_CASH
					);

		/** Virtual Currency Packs **/

		public static VirtualCurrencyPack TEN_CASH_PACK = new VirtualCurrencyPack(
						"10 Cash",									// name
						"Pack of 10 cash units",					// description
						"cash_10",									// item id
						10,											// number of currencies in the pack
						ID_CASH,									// the currency associated with this pack
						new PurchaseWithMarket("cash_10", 1.99));	// purchase type

		public static LifetimeVG NO_AD = new LifetimeVG(
						"No Ads",													// name
						"Disable ads for life",										// description
						NO_ADS_PRODUCT_ID,											// item id
						new PurchaseWithMarket(new MarketItem(NO_ADS_PRODUCT_ID, 1.99)));	// purchase type

		/** Virtual Goods **/
		public static VirtualGood CONTINUE = new SingleUseVG(
						"Continue",									// name
						"Allows continue from death",				// description
						VG_ID_CONTINUE,								// item id
						new PurchaseWithVirtualItem(ID_COIN, 5));	// purchase type

		/// <summary>
		/// Gives one CONTINUE good for 1 cash, so both continue items add to the same
		/// VG_ID_CONTINUE balance.
		/// </summary>
		public static VirtualGood CONTINUE_CASH = new SingleUsePackVG(
						VG_ID_CONTINUE,								// "good_item_id",
						1,											// "good_amount",
						"Continue w/ cash",							// name
						"Buy a continue with cash",					// description
						VGPACK_ID_CONTINUE,							// item id
						new PurchaseWithVirtualItem(ID_CASH, 1));	// purchase type

		/// <summary>
		/// Market item under ID_ANDROIDTEST, used by the debug display.
		/// </summary>
		public static VirtualGood TESTANDROID = new SingleUseVG(
						"android ping",								// name
						ID_ANDROIDTEST + " ping",					// description
						ID_ANDROIDTEST,								// item id
						new PurchaseWithMarket(new MarketItem(ID_ANDROIDTEST, 1.99)));	// purchase type

		/// <summary>
		/// Version of this asset list as returned to Soomla.
		/// </summary>
		public int GetVersion(){
			return 0;
		}
		
		public VirtualCurrency[] GetCurrencies(){
			return new VirtualCurrency[]{CURRENCY_COIN, CURRENCY_CASH};
		}
		
		/// <summary>
		/// Every good bought or counted by id must be listed here or in the packs.
		/// </summary>
		public VirtualGood[] GetGoods(){
			return new VirtualGood[]{CONTINUE, NO_AD, CONTINUE_CASH, TESTANDROID};
		}
		
		public VirtualCategory[] GetCategories(){
			return new VirtualCategory[]{};
		}
		
		public VirtualCurrencyPack[] GetCurrencyPacks(){
			return new VirtualCurrencyPack[]{TEN_CASH_PACK};
		}
	}
