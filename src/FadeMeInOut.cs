using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the alpha of the SpriteRenderer or UI Graphic on this object over a given time. FadeIn
/// switches the object on first. A finished FadeOut leaves alpha at exactly 0 and switches the
/// object off one frame later, so scripts watching for alpha 0 still see it. A FadeOut asked for
/// while a FadeIn is running waits for it to finish, so FadeIn then FadeOut in one frame flashes.
/// </summary>
public class FadeMeInOut : MonoBehaviour {
	protected SpriteRenderer spriteRenderer;
	protected Graphic graphic;
	protected bool initialised;

	// Kept here as well, so an object without a renderer still fades and reports its state.
	protected float alpha = 1f;
	protected float targetAlpha = 1f;
	// Alpha per second of the running fade.
	protected float fadeRate;
	protected bool fading;
	protected bool isIn;

	protected bool outQueued;
	protected float queuedOutTime;
	protected bool offNextFrame;

	/// <summary>
	/// restart fades from 0 instead of the current alpha. An object that was switched off also
	/// starts from 0.
	/// </summary>
	public void FadeIn(float time = 0.5f, bool restart = false, float targetAlpha = 1f) {
		Init();
		outQueued = false;
		offNextFrame = false;
		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
			restart = true;
		}
		if (restart) {
			SetAlpha(0f);
		}
		isIn = true;
		this.targetAlpha = targetAlpha;
		StartFade(time);
	}

	/// <summary>
	/// time 0 is instant. During a FadeIn the fade-out is queued behind it.
	/// </summary>
	public void FadeOut(float time = 0.5f) {
		Init();
		if (!gameObject.activeInHierarchy) {
			// Nothing runs while off, so the fade ends at once.
			outQueued = false;
			offNextFrame = false;
			isIn = false;
			fading = false;
			SetAlpha(0f);
			gameObject.SetActive(false);
			return;
		}
		if (fading && isIn) {
			outQueued = true;
			queuedOutTime = time;
			return;
		}
		BeginOut(time);
	}

	/// <summary>
	/// True while faded in or fading in, and no fade-out is waiting.
	/// </summary>
	public bool GetIsIn() {
		Init();
		return isIn && !outQueued;
	}

	/// <summary>
	/// Stops any fade and sets alpha to 0 at once. The object stays on, so an Animator or a
	/// following FadeIn can take over from the hidden state.
	/// </summary>
	public void Reset() {
		Init();
		fading = false;
		outQueued = false;
		offNextFrame = false;
		isIn = false;
		SetAlpha(0f);
	}

	void Awake() {
		Init();
	}

	void Update() {
		if (offNextFrame) {
			offNextFrame = false;
			gameObject.SetActive(false);
			return;
		}
		if (!fading) {
			return;
		}
		float goal = isIn ? targetAlpha : 0f;
		SetAlpha(Mathf.MoveTowards(alpha, goal, fadeRate * Time.deltaTime));
		if (alpha != goal) {
			return;
		}
		fading = false;
		if (isIn && outQueued) {
			outQueued = false;
			BeginOut(queuedOutTime);
		}
		else if (!isIn) {
			offNextFrame = true;
		}
	}

	void OnDisable() {
		// Switched off by someone else: a fade-out is as good as done.
		offNextFrame = false;
		if (!isIn && fading) {
			fading = false;
			SetAlpha(0f);
		}
	}

	protected void Init() {
		if (initialised) {
			return;
		}
		initialised = true;
		spriteRenderer = GetComponent<SpriteRenderer>();
		graphic = GetComponent<Graphic>();
		if (spriteRenderer != null) {
			alpha = spriteRenderer.color.a;
		}
		else if (graphic != null) {
			alpha = graphic.color.a;
		}
		isIn = gameObject.activeSelf && alpha > 0f;
	}

	protected void BeginOut(float time) {
		isIn = false;
		outQueued = false;
		StartFade(time);
		if (!fading) {
			offNextFrame = true;
		}
	}

	protected void StartFade(float time) {
		float goal = isIn ? targetAlpha : 0f;
		if (time <= 0f) {
			SetAlpha(goal);
		}
		fadeRate = time > 0f ? Mathf.Abs(goal - alpha) / time : 0f;
		fading = alpha != goal;
	}

	protected void SetAlpha(float a) {
		alpha = a;
		if (spriteRenderer != null) {
			Color col = spriteRenderer.color;
			col.a = a;
			spriteRenderer.color = col;
		}
		if (graphic != null) {
			Color col = graphic.color;
			col.a = a;
			graphic.color = col;
		}
	}
}
