using UnityEngine;

public static partial class Scenes {
	/// <summary>The ending: a tap dialog that plays on start, and the play-again and visit choices of EndScreenController.</summary>
	static void EndingScene() {
		TouchController();
		TapTapDialogController d = Dialog("EndDialog", 3, UI("Tap"));
		d.playOnStart = true;
		d.gameObject.AddComponent<EndScreenController>();
	}
}
