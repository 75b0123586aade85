using UnityEngine;

/// <summary>
/// The "recommend Flowy" button. The native share sheet belonged to the Android build, and
/// AndroidSharing is an empty component here, so a share request is only logged.
/// </summary>
public class SharingController : MonoBehaviour {
	public static void S_OnTryShare() {
		Debug.Log("Share: no native share dialog on this platform");
	}

	public void OnTryShare() {
		S_OnTryShare();
	}
}
