using UnityEngine;

/// <summary>
/// Short calls for the Animator on this object: the "Start" and "End" triggers, named triggers,
/// the play bools and jumping to a state. Without an Animator every call does nothing.
/// </summary>
public class AnimatorTriggerer : MonoBehaviour {
	protected Animator anim;

	public void TriggerStart() {
		TriggerStr("Start");
	}

	public void TriggerEnd() {
		TriggerStr("End");
	}

	public void TriggerStr(string trigger) {
		Animator a = GetAnim();
		if (a != null) {
			a.SetTrigger(trigger);
		}
	}

	/// <summary>
	/// An empty name sets "Play". enableAnimator switches the Animator on first if it was off.
	/// </summary>
	public void BoolPlayTrue(string boolName = "", bool enableAnimator = false) {
		SetPlayBool(boolName, true, enableAnimator);
	}

	public void BoolPlayFalse(string boolName = "", bool enableAnimator = false) {
		SetPlayBool(boolName, false, enableAnimator);
	}

	/// <summary>
	/// Drops any pending "Start" or "End" trigger and jumps to the named state; an empty name only
	/// drops the triggers.
	/// </summary>
	public void Reset(string stateName = "") {
		Animator a = GetAnim();
		if (a == null) {
			return;
		}
		a.ResetTrigger("Start");
		a.ResetTrigger("End");
		if (!string.IsNullOrEmpty(stateName)) {
			a.Play(stateName);
		}
	}

	protected void SetPlayBool(string boolName, bool val, bool enableAnimator) {
		Animator a = GetAnim();
		if (a == null) {
			return;
		}
		if (enableAnimator && !a.enabled) {
			a.enabled = true;
		}
		a.SetBool(string.IsNullOrEmpty(boolName) ? "Play" : boolName, val);
	}

	protected Animator GetAnim() {
		if (anim == null) {
			anim = GetComponent<Animator>();
		}
		return anim;
	}
}
