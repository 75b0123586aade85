using UnityEngine;

/// <summary>
/// Bursts a score symbol out from where it stands: it flies up and to a random side, falls back
/// under gravity, fades, and is destroyed. Reset puts a pooled symbol back at rest and fully shown.
/// The defaults need no setup, since the component may be added at runtime.
/// </summary>
public class CoinScatter : MonoBehaviour {
	protected float minSpeed = 6f;
	protected float maxSpeed = 10f;
	// Largest angle from straight up, in degrees.
	protected float spreadAngle = 60f;
	protected float gravity = 20f;
	protected float lifeTime = 1f;

	protected SpriteRenderer[] sprites;
	protected float[] oriAlphas;
	protected Vector3 velocity;
	protected float timer;
	protected bool scattering;

	public void Scatter() {
		Init();
		float angle = Random.Range(-spreadAngle, spreadAngle) * Mathf.Deg2Rad;
		velocity = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * Random.Range(minSpeed, maxSpeed);
		timer = lifeTime;
		scattering = true;
	}

	public void Reset() {
		Init();
		scattering = false;
		velocity = Vector3.zero;
		for (int i = 0; i < sprites.Length; i++) {
			SetAlpha(i, oriAlphas[i]);
		}
	}

	void Update() {
		if (!scattering) {
			return;
		}
		float dt = Time.deltaTime;
		timer -= dt;
		velocity += Vector3.down * gravity * dt;
		transform.position += velocity * dt;
		float frac = Mathf.Clamp01(timer / lifeTime);
		for (int i = 0; i < sprites.Length; i++) {
			SetAlpha(i, oriAlphas[i] * frac);
		}
		if (timer <= 0f) {
			scattering = false;
			Destroy(gameObject);
		}
	}

	protected void Init() {
		if (sprites != null) {
			return;
		}
		sprites = GetComponentsInChildren<SpriteRenderer>(true);
		oriAlphas = new float[sprites.Length];
		for (int i = 0; i < sprites.Length; i++) {
			oriAlphas[i] = sprites[i].color.a;
		}
	}

	protected void SetAlpha(int i, float a) {
		if (sprites[i] == null) {
			return;
		}
		Color col = sprites[i].color;
		col.a = a;
		sprites[i].color = col;
	}
}
