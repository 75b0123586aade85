using UnityEngine;

/// <summary>
/// A floating prompt ("breathe in", "breathe out", "release"). Its Animator holds the motions as
/// triggers: "Rise", "Sink", "Still" and "Hover". It is shown and hidden through the FadeMeInOut
/// on the same object, or switched on and off when there is none.
/// </summary>
public class FloatySprite : MonoBehaviour {
	protected static readonly string[] motions = { "Rise", "Sink", "Still", "Hover" };

	protected Animator anim;
	protected FadeMeInOut fmio;
	protected bool initialised;

	/// <summary>
	/// restart jumps to the start of the motion instead of blending into it.
	/// </summary>
	public void Rise(bool restart = false) {
		SetMotion("Rise", restart);
	}

	public void Sink(bool restart = false) {
		SetMotion("Sink", restart);
	}

	public void Still() {
		SetMotion("Still", false);
	}

	public void Hover() {
		SetMotion("Hover", false);
	}

	/// <summary>
	/// time 0 is instant.
	/// </summary>
	public void FadeIn(float time) {
		Init();
		if (fmio != null) {
			fmio.FadeIn(time);
		}
		else {
			gameObject.SetActive(true);
		}
	}

	public void FadeOut(float time) {
		Init();
		if (fmio != null) {
			fmio.FadeOut(time);
		}
		else {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Null when the object has no FadeMeInOut.
	/// </summary>
	public FadeMeInOut GetFMIO() {
		Init();
		return fmio;
	}

	void Awake() {
		Init();
	}

	protected void Init() {
		if (initialised) {
			return;
		}
		initialised = true;
		anim = GetComponent<Animator>();
		fmio = GetComponent<FadeMeInOut>();
	}

	protected void SetMotion(string motion, bool restart) {
		Init();
		if (anim == null) {
			return;
		}
		// A motion asked for earlier but not yet taken must not fire after this one.
		foreach (string m in motions) {
			if (m != motion) {
				anim.ResetTrigger(m);
			}
		}
		if (restart) {
			anim.Play(motion);
		}
		else {
			anim.SetTrigger(motion);
		}
	}
}
