using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>The game's debug store panel: the store's init and the balances panel with its Text; its buttons are pressed with `call SomlaEvents.Give10Coin` and the like.</summary>
	static void Store() {
		Add<SoomlaStoreInit>("SoomlaStoreInit");
		SomlaEvents panel = Add<SomlaEvents>("StorePanel");
		panel.uiText.transform.SetParent(panel.transform, false);
	}
}
