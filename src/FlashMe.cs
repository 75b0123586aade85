using UnityEngine;

/// <summary>
/// Blinks the sprites of this object and its children by switching their renderers off and on.
/// When the flash ends, or StopFlash is called, each renderer is back as it was before.
/// </summary>
public class FlashMe : MonoBehaviour {
	// Length of each off or on step of the blink, in seconds.
	protected const float blinkTime = 0.1f;

	protected SpriteRenderer[] sprites;
	protected bool[] wasEnabled;
	protected bool flashing;
	protected bool atRest;
	protected float timer;
	protected float blinkTimer;

	/// <summary>
	/// Blinks for duration seconds; a new flash while one runs only sets the new duration. A hidden
	/// object does not flash.
	/// </summary>
	public void Flash(float duration) {
		if (!gameObject.activeInHierarchy) {
			return;
		}
		if (!flashing) {
			sprites = GetComponentsInChildren<SpriteRenderer>(true);
			wasEnabled = new bool[sprites.Length];
			for (int i = 0; i < sprites.Length; i++) {
				wasEnabled[i] = sprites[i].enabled;
			}
			flashing = true;
			// The first step shows the opposite of the resting state, so even a short flash shows.
			atRest = false;
			blinkTimer = 0f;
			SetBlink();
		}
		timer = duration;
	}

	public void StopFlash() {
		if (!flashing) {
			return;
		}
		flashing = false;
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites[i] != null) {
				sprites[i].enabled = wasEnabled[i];
			}
		}
	}

	void Update() {
		if (!flashing) {
			return;
		}
		timer -= Time.deltaTime;
		if (timer <= 0f) {
			StopFlash();
			return;
		}
		blinkTimer += Time.deltaTime;
		if (blinkTimer >= blinkTime) {
			blinkTimer -= blinkTime;
			atRest = !atRest;
			SetBlink();
		}
	}

	void OnDisable() {
		StopFlash();
	}

	protected void SetBlink() {
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites[i] != null) {
				sprites[i].enabled = atRest ? wasEnabled[i] : !wasEnabled[i];
			}
		}
	}
}
