// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour (UnityEngine): null semantics, lifecycle messages, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Object {
	internal bool destroyed;
	string objName;
	public virtual string name { get { return objName; } set { objName = value; } }

	public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
	public override int GetHashCode() { return base.GetHashCode(); }
	public override string ToString() { return name; }
	/// <summary>
	/// The ID here is the runtime hash code, so two live objects can in principle share one; Unity
	/// gives each object its own ID.
	/// </summary>
	public int GetInstanceID() { return base.GetHashCode(); }

	public static bool operator ==(Object a, Object b) {
		bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
		if (an || bn) return an && bn;
		return ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }
	public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

	public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
	public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }
	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation); }

	public static void Destroy(Object obj) { Destroy(obj, 0f); }
	public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }
	public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
	public static void DontDestroyOnLoad(Object obj) {
		GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
		if (go) go.transform.root.gameObject.persistent = true;
	}

	public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
	public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
	public static Object[] FindObjectsOfType(Type type) {
		List<Object> found = new List<Object>();
		foreach (GameObject go in Engine.Live()) {
			if (!go.activeInHierarchy) continue;
			if (type.IsInstanceOfType(go)) found.Add(go);
			foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
		}
		return found.ToArray();
	}
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
public enum Space { World, Self }

public class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool persistent, asset;
	bool active = true;
	/// <summary>
	/// Any string is accepted as a tag in this stub; Unity throws when a tag not defined in the
	/// project's tag list is assigned.
	/// </summary>
	public string tag = "Untagged";
	/// <summary>
	/// Any int is accepted here; Unity reports an error for a layer outside 0 to 31.
	/// </summary>
	public int layer;
	public Transform transform { get { return (Transform)components[0]; } }
	public GameObject gameObject { get { return this; } }

	public GameObject() : this("New Game Object") {}
	public GameObject(string name, params Type[] types) {
		this.name = name;
		components.Add(new Transform { go = this });
		Engine.Register(this);
		foreach (Type t in types) AddComponent(t);
	}
	internal GameObject(string name, bool registered) { this.name = name; }

	public bool activeSelf { get { return active; } }
	public bool activeInHierarchy {
		get { return active && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
	}
	public void SetActive(bool value) {
		if (active == value) return;
		bool was = activeInHierarchy;
		// Off before OnDisable runs, as in Unity, so a SetActive(false) from OnDisable does nothing.
		active = value;
		if (!value) Engine.Deactivated(this, was);
		else if (activeInHierarchy) Engine.Activated(this);
	}

	/// <summary>
	/// An undefined tag just compares false here; Unity reports an error for a tag that is not
	/// defined in the project.
	/// </summary>
	public bool CompareTag(string t) { return tag == t; }

	public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
	public Component AddComponent(Type type) {
		Component c = (Component)Activator.CreateInstance(type, true);
		Attach(c);
		Engine.Added(c);
		return c;
	}
	internal void Attach(Component c) { c.go = this; components.Add(c); }

	public T GetComponent<T>() { foreach (Component c in components) if (c is T) return (T)(object)c; return default(T); }
	public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c)) return c; return null; }
	public Component GetComponent(string type) { foreach (Component c in components) if (c.GetType().Name == type) return c; return null; }
	public T[] GetComponents<T>() { return Collect<T>(false, true).ToArray(); }
	public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
	public T GetComponentInChildren<T>(bool includeInactive) { List<T> l = Collect<T>(true, includeInactive); return l.Count > 0 ? l[0] : default(T); }
	public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive).ToArray(); }
	public T GetComponentInParent<T>() {
		for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
		return default(T);
	}
	List<T> Collect<T>(bool children, bool includeInactive) {
		List<T> l = new List<T>();
		Collect(l, children, includeInactive);
		return l;
	}
	void Collect<T>(List<T> l, bool children, bool includeInactive) {
		if (!includeInactive && !activeInHierarchy) return;
		foreach (Component c in components) if (c is T && !c.destroyed) l.Add((T)(object)c);
		if (children) foreach (Transform ch in transform.children) ch.gameObject.Collect(l, true, includeInactive);
	}

	public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
	public void SendMessage(string method, object value, SendMessageOptions options) {
		// The options argument is ignored: a message that no component receives passes silently
		// here, while Unity with RequireReceiver logs an error.
		foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Engine.Call((MonoBehaviour)c, method, value == null ? null : new[] { value });
	}

	public static GameObject Find(string name) {
		foreach (GameObject go in Engine.Live()) if (go.activeInHierarchy && (go.name == name || go.transform.Path() == name.TrimStart('/'))) return go;
		return null;
	}
	public static GameObject FindWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
	public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	/// <summary>
	/// An undefined tag gives an empty array here; Unity throws for a tag that is not defined in
	/// the project.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag(string tag) {
		List<GameObject> l = new List<GameObject>();
		foreach (GameObject go in Engine.Live()) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
		return l.ToArray();
	}
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject { get { return go; } }
	public Transform transform { get { return go.transform; } }
	public override string name { get { return go.name; } set { go.name = value; } }
	public string tag { get { return go.tag; } set { go.tag = value; } }
	public bool CompareTag(string t) { return go.tag == t; }
	public T GetComponent<T>() { return go.GetComponent<T>(); }
	public Component GetComponent(Type type) { return go.GetComponent(type); }
	public Component GetComponent(string type) { return go.GetComponent(type); }
	public T[] GetComponents<T>() { return go.GetComponents<T>(); }
	public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
	public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
	public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
	public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	public void SendMessage(string method) { go.SendMessage(method); }
	public void SendMessage(string method, object value) { go.SendMessage(method, value); }
	public void SendMessage(string method, object value, SendMessageOptions o) { go.SendMessage(method, value, o); }
}

public class Behaviour : Component {
	internal bool isEnabled = true;
	public bool enabled {
		get { return isEnabled; }
		set {
			if (isEnabled == value) return;
			isEnabled = value;
			if (this is MonoBehaviour && go != null && go.activeInHierarchy) Engine.EnabledChanged((MonoBehaviour)this, value);
		}
	}
	public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
}

public class Coroutine : YieldInstruction {
	internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	internal object wait;
	internal float waitUntil;
	internal bool done;
	internal MonoBehaviour owner;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;
	internal readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();

	public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	public Coroutine StartCoroutine(string method) { return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, method, null)); }
	public Coroutine StartCoroutine(string method, object value) { return Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, method, new[] { value })); }
	public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
	public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines) if (c.stack.Contains(routine)) c.done = true; }
	public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.done = true; }

	public void Invoke(string method, float time) { InvokeRepeating(method, time, -1f); }
	public void InvokeRepeating(string method, float time, float repeatRate) {
		invokes.Add(new Engine.Invocation { method = method, at = Time.time + time, repeat = repeatRate });
	}
	public void CancelInvoke() { invokes.Clear(); }
	public void CancelInvoke(string method) { invokes.RemoveAll(i => i.method == method); }
	public bool IsInvoking(string method) { return invokes.Exists(i => i.method == method); }
	public bool IsInvoking() { return invokes.Count > 0; }
	public static void print(object message) { Debug.Log(message); }
}

}
