using UnityEngine;

/// <summary>
/// One wave glint on a water tile. It swells in and out over a random lifetime, then respawns at a
/// new point from getPosDelegate, kept inside the tile's collider when one is given. It is a child
/// of the tile, so it scrolls with it.
/// </summary>
public class WaveController : MonoBehaviour {
	public Collider2D parentCol;
	public System.Func<Vector3> getPosDelegate;

	protected const float minLife = 1.5f;
	protected const float maxLife = 3f;

	protected SpriteRenderer sr;
	protected float lifeTime = 1f;
	protected float timer;

	void Awake() {
		sr = GetComponent<SpriteRenderer>();
	}

	void Start() {
		Respawn();
		// A random start in the first life, so the waves of one tile do not pulse together.
		timer = Random.Range(0f, lifeTime);
	}

	void Update() {
		timer += Time.deltaTime;
		if (timer >= lifeTime) {
			Respawn();
		}
		// Alpha follows half a sine: 0 at birth, 1 halfway, 0 at the end.
		SetAlpha(Mathf.Sin(Mathf.PI * timer / lifeTime));
	}

	protected void Respawn() {
		timer = 0f;
		lifeTime = Random.Range(minLife, maxLife);
		if (getPosDelegate == null) {
			return;
		}
		Vector3 pos = getPosDelegate();
		if (parentCol != null) {
			Bounds b = parentCol.bounds;
			pos.x = Mathf.Clamp(pos.x, b.min.x, b.max.x);
			pos.y = Mathf.Clamp(pos.y, b.min.y, b.max.y);
		}
		transform.position = pos;
	}

	protected void SetAlpha(float a) {
		if (sr == null) {
			return;
		}
		Color col = sr.color;
		col.a = a;
		sr.color = col;
	}
}
