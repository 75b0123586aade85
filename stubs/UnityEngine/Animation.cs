// Stand-in for Unity's Animator (UnityEngine): keeps parameters, triggers and the current state only; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine {

public class Animator : Behaviour {
	// Not copied by Instantiate (readonly): a copy starts from the controller's defaults, as in Unity.
	readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
	internal string lastTrigger, state;
	internal int stateHash;
	internal float normalizedTime;
	public float speed = 1f;

	// A trigger is a bool that stays set until a transition uses it; with no state machine here, until ResetTrigger.
	public void SetTrigger(string name) { bools[name] = true; lastTrigger = name; }
	public void ResetTrigger(string name) { bools[name] = false; }
	public void SetBool(string name, bool value) { bools[name] = value; }
	public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

	public void Play(string stateName) { state = stateName; stateHash = 0; normalizedTime = 0f; }
	// A state given by hash: its name is not known here.
	public void Play(int stateNameHash, int layer, float normalizedTime) { state = null; stateHash = stateNameHash; this.normalizedTime = normalizedTime; }
	public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) { Play(stateNameHash, layer, normalizedTime); }
	// Leaves the recorder's playback mode in Unity; there is no recorder here.
	public void StopPlayback() {}
}

}
