/*
 * Starts the Store scene with a script of SomlaEvents calls and compares the balance panel's text
 * with the text Balances builds.
 */
using Soomla.Store;
using UnityEngine;
using Xunit;

public class StoreTests {
	static string Panel(string input, float seconds) {
		Player player = new Player(input);
		player.Start("Store");
		player.Run(seconds);
		return Object.FindObjectOfType<SomlaEvents>().uiText.text;
	}

	static string Balances(int coins, int cash, int continues) {
		// The no-ad and ping lines are expected to stay at 0 in every test.
		return "coins: " + coins + "\ncash: " + cash + "\ncontinues: " + continues + "\nno Ad: 0\nandroidPing: 0\n";
	}

	[Fact]
	public void ThePanelShowsCoinsGivenAndSpentAndMarketBuysLeaveTheBalances() {
		Assert.Equal(Balances(0, 0, 0), Panel("", 0.2f));
		// Two gifts give 20 coins, and a 5-coin continue leaves 15. The market buys change nothing
		// here.
		Assert.Equal(Balances(15, 0, 1), Panel("0.1 call SomlaEvents.Give10Coin; 0.2 call SomlaEvents.Give10Coin; 0.3 call SomlaEvents.BuyContinue; 0.4 call SomlaEvents.BuyCashPack; 0.5 call SomlaEvents.BuyNoAd; 0.6 call SomlaEvents.BuyAndroidTest", 1f));
	}

	[Fact]
	public void AContinueNeedsFiveCoinsOrOneCashAndTooFewChangesNothing() {
		// 10 coins buy two continues. The third continue and the cash continue find too little and
		// change nothing.
		Assert.Equal(Balances(0, 0, 2), Panel("0.1 call SomlaEvents.Give10Coin; 0.2 call SomlaEvents.BuyContinue; 0.3 call SomlaEvents.BuyContinue; 0.4 call SomlaEvents.BuyContinue; 0.5 call SomlaEvents.BuyContinueCash", 0.7f));
	}

	[Fact]
	public void APaidMarketPurchaseRefreshesThePanelAndCashBuysAContinue() {
		try {
			// The flag is static, so finally resets it.
			SoomlaStore.MarketPaysForTests = true;
			// The paid pack gives 10 cash, and the cash continue costs 1, which leaves 9.
			Assert.Equal(Balances(0, 9, 1), Panel("0.1 call SomlaEvents.BuyCashPack; 0.2 call SomlaEvents.BuyContinueCash", 0.4f));
		} finally { SoomlaStore.MarketPaysForTests = false; }
	}
}
