// Stand-in for Unity's Transform (UnityEngine): a real parent/child hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component, IEnumerable {
	internal readonly List<Transform> children = new List<Transform>();
	Transform parentT;
	public Vector3 localPosition;
	public Quaternion localRotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;

	public Transform parent { get { return parentT; } set { SetParent(value, true); } }
	public void SetParent(Transform p) { SetParent(p, true); }
	public void SetParent(Transform p, bool worldPositionStays) {
		Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
		bool was = gameObject.activeInHierarchy;
		if (parentT != null) parentT.children.Remove(this);
		parentT = p;
		if (p != null) p.children.Add(this);
		if (worldPositionStays) {
			position = pos; rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		bool now = gameObject.activeInHierarchy;
		if (was && !now) Engine.Deactivated(gameObject, true);
		else if (!was && now) Engine.Activated(gameObject);
	}
	static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

	public Transform root { get { return parentT == null ? this : parentT.root; } }
	public int childCount { get { return children.Count; } }
	public Transform GetChild(int i) { return children[i]; }
	public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	public Transform Find(string path) {
		Transform t = this;
		foreach (string part in path.Split('/')) {
			t = t.children.Find(c => c.name == part);
			if (t == null) return null;
		}
		return t;
	}
	public Transform FindChild(string path) { return Find(path); }
	internal string Path() { return parentT == null ? name : parentT.Path() + "/" + name; }
	public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
	public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
	public void SetAsLastSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Add(this); } }
	public void SetAsFirstSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Insert(0, this); } }
	public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

	public Vector3 position {
		get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
		set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
	}
	public Quaternion rotation {
		get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
		set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
	}
	/// <summary>
	/// The parent and local scales are multiplied per axis, ignoring rotation. Unity's lossyScale
	/// also accounts for rotated parents.
	/// </summary>
	public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }
	public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
	public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
	public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
	public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
	/// <summary>
	/// Unity also lets forward be set; here it is read-only.
	/// </summary>
	public Vector3 forward { get { return rotation * Vector3.forward; } }

	public Vector3 TransformPoint(Vector3 p) {
		Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
		return parentT == null ? local : parentT.TransformPoint(local);
	}
	public Vector3 InverseTransformPoint(Vector3 p) {
		Vector3 inParent = parentT == null ? p : parentT.InverseTransformPoint(p);
		Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
		return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
	}
	public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
	public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

	public void Translate(Vector3 v) { Translate(v, Space.Self); }
	public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
	public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
	public void Translate(float x, float y, float z, Space space) { Translate(new Vector3(x, y, z), space); }
	public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
	public void Rotate(Vector3 euler, Space space) {
		if (space == Space.Self) localRotation = localRotation * Quaternion.Euler(euler);
		else rotation = Quaternion.Euler(euler) * rotation;
	}
	public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
	public void Rotate(float x, float y, float z, Space space) { Rotate(new Vector3(x, y, z), space); }
	public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
}

}
