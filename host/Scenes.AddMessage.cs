using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// The update notice for a returning player of another version: OldVersionMsgSequencer's dialog, advanced by taps.
	/// The cloud's exit animation is not played; its event (`call OldVersionMsgSequencer.LoadNextScene`) loads Level_Infinite.
	/// </summary>
	static void AddMessage() {
		TouchController();
		Add<Button>("Tap", Add<UIController>("UI").transform);
		OldVersionMsgSequencer seq = new GameObject("OldVersionMsg").AddComponent<OldVersionMsgSequencer>();
		seq.dialogBubble = Bubble("DialogBubble");
		FillArt(seq, seq.transform);
	}
}
