/*
 * Initializes the Soomla store with FlowyStoreAssets at most once per run, guarded by the static
 * hasInit flag, and logs unexpected store errors. The setup can be triggered by any caller or by
 * this component's Start.
 */
using UnityEngine;
using UnityEngine.UI;

using Soomla;
using Soomla.Store;

public class SoomlaStoreInit : MonoBehaviour {


	public static bool hasInit;
	protected static string s = "<nothing>";

	public static void CheckAndDoInit()
	{
		if(hasInit){
			return;
		}
		hasInit = true;


        SoomlaStore.Initialize (new FlowyStoreAssets());

		StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;
	}
	
	public static void onUnexpectedStoreError(int errorCode) {
		SoomlaUtils.LogError("ExampleEventHandler", "error with code: " + errorCode);	}

	// Use this for initialization
	void Start () {
		CheckAndDoInit();
	}
}
