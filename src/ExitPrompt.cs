using UnityEngine;

/// <summary>
/// The Android back key.
/// </summary>
public class ExitPrompt : MonoBehaviour {
	/// <summary>
	/// True in the frame the back key (Escape) went down, for every caller in that frame.
	/// </summary>
	public static bool CheckExitTrigger() {
		return Input.GetKeyDown(KeyCode.Escape);
	}
}
