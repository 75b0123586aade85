using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label that rocks gently from side to side. SetText writes the UI Text on this object or its
/// first child. GetSines is a shared table of sin(i degrees) for i from 0 to 359.
/// </summary>
public class WaveText : MonoBehaviour {
	protected static float[] sines;

	// Peak tilt in degrees, and table steps (degrees) per second: one sway takes 3 s.
	protected const float waveTilt = 3f;
	protected const float waveRate = 120f;

	protected Text text;
	protected string currText;
	protected float waveTimer;
	protected Vector3 oriRot;
	protected bool initialised;

	public static float[] GetSines() {
		if (sines == null) {
			sines = new float[360];
			for (int i = 0; i < 360; i++) {
				sines[i] = Mathf.Sin(i * Mathf.Deg2Rad);
			}
		}
		return sines;
	}

	public void SetText(string str) {
		Init();
		currText = str;
		if (text != null) {
			text.text = str;
		}
	}

	void Awake() {
		Init();
	}

	void Update() {
		waveTimer += Time.deltaTime * waveRate;
		if (waveTimer >= 360f) {
			waveTimer -= 360f;
		}
		int degree = Mathf.Clamp(Mathf.FloorToInt(waveTimer), 0, 359);
		transform.localEulerAngles = oriRot + Vector3.forward * (waveTilt * GetSines()[degree]);
	}

	protected void Init() {
		if (initialised) {
			return;
		}
		initialised = true;
		oriRot = transform.localEulerAngles;
		text = GetComponent<Text>();
		if (text == null) {
			text = GetComponentInChildren<Text>(true);
		}
	}
}
