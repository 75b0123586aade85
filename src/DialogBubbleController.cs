using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The guide's speech bubble. It is shown and hidden through the FadeMeInOut on its own object, or
/// switched on and off when there is none. The "tap" hint beside it has its own FadeMeInOut.
/// </summary>
public class DialogBubbleController : MonoBehaviour {
	public Text text;
	public FadeMeInOut tapFMIO;

	protected const float fadeTime = 0.2f;

	protected FadeMeInOut fmio;
	protected bool initialised;

	/// <summary>
	/// The text is set at once (rich text, so "&lt;b&gt;" and "\n" work); the bubble fades in
	/// unless it is in already.
	/// </summary>
	public void ShowText(string str) {
		Init();
		if (fmio != null) {
			if (!fmio.GetIsIn() || !gameObject.activeSelf) {
				fmio.FadeIn(fadeTime);
			}
		}
		else if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		if (text != null) {
			text.text = str;
		}
	}

	/// <summary>
	/// Hides the bubble and its tap hint.
	/// </summary>
	public void FadeOut(float time) {
		Init();
		SetTapFMIO(false);
		if (fmio != null) {
			fmio.FadeOut(time);
		}
		else {
			gameObject.SetActive(false);
		}
	}

	public void SetTapFMIO(bool show) {
		if (tapFMIO == null) {
			return;
		}
		if (show) {
			tapFMIO.FadeIn(fadeTime);
		}
		else {
			tapFMIO.FadeOut(fadeTime);
		}
	}

	void Awake() {
		Init();
	}

	protected void Init() {
		if (initialised) {
			return;
		}
		initialised = true;
		fmio = GetComponent<FadeMeInOut>();
		if (text == null) {
			text = GetComponentInChildren<Text>(true);
		}
	}
}
