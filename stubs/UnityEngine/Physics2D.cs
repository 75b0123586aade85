// Stand-in for Unity's 2D physics (Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D, Collision2D, Physics2D) and the 3D colliders (UnityEngine): plain overlaps and messages, no forces.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public class Collider2D : Behaviour {
	public bool isTrigger;
	public Vector2 offset;
	public Collider2D() { Physics2D.Hook(); }

	/// <summary>World-space box around the shape; z is the transform's, with no depth.</summary>
	public Bounds bounds {
		get {
			Vector2 lo, hi;
			Extent(out lo, out hi);
			Bounds b = new Bounds();
			b.SetMinMax(new Vector3(lo.x, lo.y, transform.position.z), new Vector3(hi.x, hi.y, transform.position.z));
			return b;
		}
	}
	/// <summary>The shape in world space: a polygon (its corners), or a circle when null (centre and radius).</summary>
	internal virtual Vector2[] Corners(out Vector2 centre, out float radius) {
		centre = transform.TransformPoint(offset); radius = 0f;
		return new[] { centre };
	}
	internal void Extent(out Vector2 lo, out Vector2 hi) {
		Vector2 c; float r;
		Vector2[] pts = Corners(out c, out r);
		if (pts == null) { lo = new Vector2(c.x - r, c.y - r); hi = new Vector2(c.x + r, c.y + r); return; }
		lo = hi = pts[0];
		foreach (Vector2 p in pts) { lo = new Vector2(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y)); hi = new Vector2(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y)); }
	}
}

public class BoxCollider2D : Collider2D {
	public Vector2 size = Vector2.one;
	internal override Vector2[] Corners(out Vector2 centre, out float radius) {
		centre = transform.TransformPoint(offset); radius = 0f;
		Vector2 h = size * 0.5f;
		return new Vector2[] {
			transform.TransformPoint(offset + new Vector2(-h.x, -h.y)), transform.TransformPoint(offset + new Vector2(h.x, -h.y)),
			transform.TransformPoint(offset + new Vector2(h.x, h.y)), transform.TransformPoint(offset + new Vector2(-h.x, h.y))
		};
	}
}

public class CircleCollider2D : Collider2D {
	public float radius = 0.5f;
	internal override Vector2[] Corners(out Vector2 centre, out float r) {
		Vector3 s = transform.lossyScale;
		centre = transform.TransformPoint(offset);
		r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
		return null;
	}
}

public class Rigidbody2D : Component {
	public Vector2 velocity;
	public bool isKinematic;
	internal Vector2? moveTo;
	public Rigidbody2D() { Physics2D.Hook(); }
	/// <summary>Places the body there at the next fixed step; z stays.</summary>
	public void MovePosition(Vector2 position) { moveTo = position; }
}

/// <summary>
/// Collision2D here holds only the other collider and exposes only gameObject, while Unity's
/// Collision2D also reports contact points, relative velocity and both colliders.
/// </summary>
public class Collision2D {
	internal Collider2D other;
	/// <summary>The other object: its collider's rigidbody's object, else the collider's.</summary>
	public GameObject gameObject {
		get { Rigidbody2D rb = Physics2D.Body(other); return rb != null ? rb.gameObject : other.gameObject; }
	}
}

/// <summary>The fixed step: bodies move, then overlapping collider pairs start, stay or end contact.</summary>
public static class Physics2D {
	sealed class Pair { public Collider2D a, b; public bool trigger; }
	sealed class PairKeys : IEqualityComparer<Pair> {
		public bool Equals(Pair x, Pair y) { return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a)); }
		public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b); }
	}
	static readonly Dictionary<Pair, Pair> contacts = new Dictionary<Pair, Pair>(new PairKeys());
	static bool hooked;

	internal static void Hook() {
		if (hooked) return;
		hooked = true;
		Engine.FixedStep += Step;
		Engine.OnReset += contacts.Clear;
	}

	/// <summary>The Rigidbody2D a collider is attached to: on its object or the nearest parent.</summary>
	internal static Rigidbody2D Body(Collider2D c) {
		if (ReferenceEquals(c, null) || c.go == null) return null;
		for (Transform t = c.go.transform; t != null; t = t.parent)
			foreach (Component k in t.gameObject.components) if (k is Rigidbody2D && !k.destroyed) return (Rigidbody2D)k;
		return null;
	}

	internal static void Step() {
		List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		List<Collider2D> cols = new List<Collider2D>();
		foreach (GameObject go in Engine.Live()) {
			if (go.destroyed || !go.activeInHierarchy) continue;
			foreach (Component c in go.components) {
				if (c.destroyed) continue;
				if (c is Rigidbody2D) bodies.Add((Rigidbody2D)c);
				else if (c is Collider2D && ((Collider2D)c).enabled) cols.Add((Collider2D)c);
			}
		}
		// Bodies only move by MovePosition or by velocity times the fixed step, with no gravity,
		// drag or collision response, unlike Unity, where a non-kinematic Rigidbody2D falls under
		// Physics2D.gravity and solid contacts push bodies apart.
		foreach (Rigidbody2D rb in bodies) {
			Vector3 p = rb.transform.position;
			if (rb.moveTo.HasValue) rb.transform.position = new Vector3(rb.moveTo.Value.x, rb.moveTo.Value.y, p.z);
			else if (rb.velocity != Vector2.zero) rb.transform.position = p + (Vector3)(rb.velocity * Time.fixedDeltaTime);
			rb.moveTo = null;
		}

		Dictionary<Collider2D, Rigidbody2D> bodyOf = new Dictionary<Collider2D, Rigidbody2D>();
		foreach (Collider2D c in cols) bodyOf[c] = Body(c);
		Dictionary<Pair, Pair> now = new Dictionary<Pair, Pair>(new PairKeys());
		List<Pair> order = new List<Pair>();
		for (int i = 0; i < cols.Count; i++) {
			for (int j = i + 1; j < cols.Count; j++) {
				Collider2D a = cols[i], b = cols[j];
				Rigidbody2D ra = bodyOf[a], rb = bodyOf[b];
				if (ra == null && rb == null) continue;
				if (ra != null && ReferenceEquals(ra, rb)) continue;
				bool trigger = a.isTrigger || b.isTrigger;
				// As in Unity 5: a solid contact needs a body that is not kinematic; a trigger needs any body.
				if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
				if (!Overlap(a, b)) continue;
				Pair p = new Pair { a = a, b = b, trigger = trigger };
				now[p] = p; order.Add(p);
			}
		}

		List<Pair> ended = new List<Pair>();
		foreach (Pair old in contacts.Keys) {
			Pair cur;
			if (!now.TryGetValue(old, out cur) || cur.trigger != old.trigger) ended.Add(old);
		}
		List<KeyValuePair<Pair, string>> sends = new List<KeyValuePair<Pair, string>>();
		foreach (Pair p in ended) sends.Add(new KeyValuePair<Pair, string>(p, "Exit2D"));
		foreach (Pair p in order) {
			Pair old;
			bool stays = contacts.TryGetValue(p, out old) && old.trigger == p.trigger;
			sends.Add(new KeyValuePair<Pair, string>(p, stays ? "Stay2D" : "Enter2D"));
		}
		contacts.Clear();
		foreach (Pair p in order) contacts[p] = p;
		foreach (KeyValuePair<Pair, string> s in sends) {
			Send(s.Key.a, s.Key.b, s.Key.trigger, s.Value);
			Send(s.Key.b, s.Key.a, s.Key.trigger, s.Value);
		}
	}

	/// <summary>To every MonoBehaviour on the collider's object, and on its rigidbody's object when that is another one.</summary>
	static void Send(Collider2D self, Collider2D other, bool trigger, string what) {
		if (self.destroyed || self.go == null || self.go.destroyed || !self.go.activeInHierarchy) return;
		string message = (trigger ? "OnTrigger" : "OnCollision") + what;
		object[] args = { trigger ? (object)other : new Collision2D { other = other } };
		List<GameObject> targets = new List<GameObject> { self.go };
		Rigidbody2D rb = Body(self);
		if (rb != null && rb.go != self.go) targets.Add(rb.go);
		foreach (GameObject go in targets)
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Call((MonoBehaviour)c, message, args);
	}

	static bool Overlap(Collider2D a, Collider2D b) {
		Vector2 aLo, aHi, bLo, bHi;
		a.Extent(out aLo, out aHi); b.Extent(out bLo, out bHi);
		if (aHi.x < bLo.x || bHi.x < aLo.x || aHi.y < bLo.y || bHi.y < aLo.y) return false;
		Vector2 ca, cb; float ra, rb;
		Vector2[] pa = a.Corners(out ca, out ra), pb = b.Corners(out cb, out rb);
		if (pa == null && pb == null) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
		if (pa == null) return CirclePoly(ca, ra, pb);
		if (pb == null) return CirclePoly(cb, rb, pa);
		return !Separated(pa, pb) && !Separated(pb, pa);
	}
	/// <summary>True when an edge normal of poly p separates p from q.</summary>
	static bool Separated(Vector2[] p, Vector2[] q) {
		for (int i = 0; i < p.Length; i++) {
			Vector2 e = p[(i + 1) % p.Length] - p[i];
			Vector2 n = new Vector2(-e.y, e.x);
			if (n.sqrMagnitude < 1e-12f) continue;
			float pMin = float.MaxValue, pMax = float.MinValue, qMin = float.MaxValue, qMax = float.MinValue;
			foreach (Vector2 v in p) { float d = Vector2.Dot(v, n); pMin = Math.Min(pMin, d); pMax = Math.Max(pMax, d); }
			foreach (Vector2 v in q) { float d = Vector2.Dot(v, n); qMin = Math.Min(qMin, d); qMax = Math.Max(qMax, d); }
			if (pMax < qMin || qMax < pMin) return true;
		}
		return false;
	}
	static bool CirclePoly(Vector2 c, float r, Vector2[] p) {
		bool inside = p.Length > 2, sign = false;
		for (int i = 0; i < p.Length; i++) {
			Vector2 s = p[i], e = p[(i + 1) % p.Length], d = e - s;
			float len = d.sqrMagnitude;
			float t = len < 1e-12f ? 0f : Mathf.Clamp01(Vector2.Dot(c - s, d) / len);
			if ((s + d * t - c).sqrMagnitude <= r * r) return true;
			bool side = d.x * (c.y - s.y) - d.y * (c.x - s.x) > 0;
			if (i == 0) sign = side; else if (side != sign) inside = false;
		}
		return inside;
	}
}

// ---- 3D colliders: state and bounds only ----
public class Collider : Component {
	/// <summary>
	/// No physics step ever looks at these 3D colliders, so unlike Unity they never send OnTrigger
	/// or OnCollision messages.
	/// </summary>
	public bool enabled = true;
	/// <summary>World-space box: the transform's position, with no size.</summary>
	public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
}

public class BoxCollider : Collider {
	public Vector3 center;
	public Vector3 size = Vector3.one;
	public override Bounds bounds {
		get {
			Vector3 h = size * 0.5f, lo = Vector3.one * float.MaxValue, hi = Vector3.one * float.MinValue;
			for (int i = 0; i < 8; i++) {
				Vector3 p = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
				lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
				hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(lo, hi);
			return b;
		}
	}
}

/// <summary>
/// Only radius is kept, with no height, direction or center, and its bounds come from Collider as a
/// zero-size box at the transform's position, whereas Unity's capsule bounds enclose the whole
/// capsule.
/// </summary>
public class CapsuleCollider : Collider {
	public float radius = 0.5f;
}

}
