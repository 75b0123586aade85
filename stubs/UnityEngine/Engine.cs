// Stand-in only, not Unity's: the static class through which the host registers scenes and resources, steps frames and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	internal class Invocation { public string method; public float at, repeat; }

	static readonly List<GameObject> live = new List<GameObject>();
	static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
	static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
	static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
	static readonly List<string> sceneNames = new List<string>();
	static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
	internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
	static bool building;
	static string pendingScene;
	static float fixedTime;

	/// <summary>Each log line, as the host prints it.</summary>
	public static Action<string> Output = Console.WriteLine;
	/// <summary>Called after each scene load with its name.</summary>
	public static Action<string> SceneLoaded;

	// ---- host API ----
	public static void AddScene(string name, Action builder) { sceneNames.Add(name); builders[name] = builder; }
	public static void AddResource(string path, Object obj) {
		if (!resources.ContainsKey(path)) resources[path] = new List<Object>();
		resources[path].Add(obj);
	}
	/// <summary>Keeps a builder's object out of the scene as a prefab: it never runs; Instantiate makes live copies.</summary>
	public static GameObject Prefab(GameObject go) { go.asset = true; Unregister(go); return go; }

	/// <summary>Ends the run as quitting does (OnDisable and OnDestroy run), then clears every scene, resource and static engine state, for a new run.</summary>
	public static void Reset() {
		foreach (GameObject go in live.ToArray()) if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
		live.Clear(); behaviours.Clear(); toDestroy.Clear(); sceneNames.Clear(); builders.Clear(); resources.Clear();
		pendingScene = null; fixedTime = 0; building = false;
		guiClicks.Clear(); typedText = null; focusedField = 0;
		if (OnReset != null) OnReset();
		Time.Reset(); Input.Reset(); Application.loadedLevel = -1; Application.loadedLevelName = "";
	}

	/// <summary>Clears what PlayerPrefs holds in memory, so that the next read comes from PLAYERPREFS_FILE again.</summary>
	public static void ReloadPrefs() { PlayerPrefs.Reload(); }
	public static IEnumerable<KeyValuePair<string, object>> Prefs() { return PlayerPrefs.All(); }
	/// <summary>The finger: down at screen pixel (x, y), or lifted.</summary>
	public static void Touch(bool down, float x, float y) { Input.Set(down, x, y); }
	/// <summary>Clicks the IMGUI button with that label in the next frame.</summary>
	public static void Gui(string label) { guiClicks.Add(label); }
	/// <summary>Types into the focused IMGUI text field.</summary>
	public static void Type(string text) { typedText = text; }
	/// <summary>Focuses the n-th IMGUI text field drawn in a frame (0, the first, unless told), as a tap on it would.</summary>
	public static void Focus(int n) { focusedField = n; }
	/// <summary>The IMGUI controls drawn in the last frame: buttons as [label], text fields as &lt;text&gt;, labels as they read.</summary>
	public static IEnumerable<string> GuiShown() { return guiShown.ToArray(); }
	/// <summary>A live component of that type on an inactive object, or null: a scene's button event reaches it too.</summary>
	public static Object FindInactive(Type type) {
		foreach (MonoBehaviour mb in behaviours) if (!mb.destroyed && !mb.go.activeInHierarchy && type.IsInstanceOfType(mb)) return mb;
		return null;
	}
	/// <summary>A message from the web-view page: its path and its k=v&amp;k=v arguments.</summary>
	public static void Web(string path, string args) { if (WebMessage != null) WebMessage(path, args); }
	/// <summary>A key that goes down in the next frame.</summary>
	public static void Key(KeyCode key) { Input.QueueKey(key); }

	public static void LoadNow(string scene) { pendingScene = scene; DoLoad(); }

	/// <summary>One frame of dt seconds of real time.</summary>
	public static void Step(float dt) {
		Time.Advance(dt);
		Input.BeginFrame();
		RunStarts();
		float frameDelta = Time.deltaTime;
		while (fixedTime + Time.fixedDeltaTime <= Time.time) {
			fixedTime += Time.fixedDeltaTime;
			// As in Unity, deltaTime read in FixedUpdate is the fixed step.
			Time.deltaTime = Time.fixedDeltaTime;
			Broadcast("FixedUpdate");
			if (FixedStep != null) FixedStep();
		}
		Time.deltaTime = frameDelta;
		RunStarts();
		Broadcast("Update");
		foreach (MonoBehaviour mb in behaviours.ToArray()) {
			if (mb.destroyed) continue;
			RunInvokes(mb);
			if (mb.go.activeInHierarchy) RunCoroutines(mb, false);
		}
		Broadcast("LateUpdate");
		if (GuiPass != null) GuiPass();
		foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed && mb.go.activeInHierarchy) RunCoroutines(mb, true);
		Input.EndFrame();
		EndOfFrame();
	}
	/// <summary>Hooks of other stand-ins: the physics step, the IMGUI pass, a message from the web-view page, a new run.</summary>
	internal static Action FixedStep, GuiPass, OnReset;
	internal static Action<string, string> WebMessage;
	internal static readonly List<string> guiClicks = new List<string>();
	internal static string typedText;
	internal static int focusedField;
	internal static readonly List<string> guiShown = new List<string>();

	internal static IEnumerable<GameObject> Live() { return live.ToArray(); }
	internal static IEnumerable<MonoBehaviour> Behaviours() { return behaviours.ToArray(); }

	// ---- lifecycle ----
	internal static void Register(GameObject go) { live.Add(go); }
	static void Unregister(GameObject go) {
		live.Remove(go);
		foreach (Component c in go.components) if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
		foreach (Transform ch in go.transform.children) Unregister(ch.gameObject);
	}
	internal static void Added(Component c) {
		MonoBehaviour mb = c as MonoBehaviour;
		if (mb == null || c.go.asset) return;
		behaviours.Add(mb);
		if (!building && c.go.activeInHierarchy) Wake(mb);
	}
	internal static void Track(GameObject go) {
		live.Add(go);
		foreach (Component c in go.components) if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
		foreach (Transform ch in go.transform.children) Track(ch.gameObject);
	}
	static void Wake(MonoBehaviour mb) {
		if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
		if (mb.isEnabled && !mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnEnable", null);
	}
	internal static void Activated(GameObject go) {
		if (building || go.asset) return;
		foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && go.activeInHierarchy) Wake((MonoBehaviour)c);
		foreach (Transform ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelf) Activated(ch.gameObject);
	}
	internal static void Deactivated(GameObject go, bool wasActive) {
		if (!wasActive || building) return;
		foreach (Component c in go.components.ToArray()) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) continue;
			foreach (Coroutine co in mb.coroutines) co.done = true;
			if (mb.awoken && mb.isEnabled) Call(mb, "OnDisable", null);
		}
		foreach (Transform ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelf) Deactivated(ch.gameObject, true);
	}
	internal static void EnabledChanged(MonoBehaviour mb, bool value) {
		if (building) return;
		if (value) Wake(mb); else if (mb.awoken) Call(mb, "OnDisable", null);
	}

	internal static void QueueDestroy(Object obj, float t) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
	internal static void DestroyNow(Object obj) {
		if (obj.destroyed) return;
		GameObject go = obj as GameObject;
		if (go != null) {
			if (go.activeInHierarchy) go.SetActive(false);
			foreach (Transform ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
			foreach (Component c in go.components.ToArray()) Kill(c, false);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			live.Remove(go);
			go.destroyed = true;
			return;
		}
		Component comp = obj as Component;
		if (comp != null && !(comp is Transform)) {
			MonoBehaviour mb = comp as MonoBehaviour;
			if (mb != null && mb.awoken && mb.isEnabled && mb.go.activeInHierarchy) Call(mb, "OnDisable", null);
			Kill(comp, true);
		} else obj.destroyed = true;
	}
	static void Kill(Component c, bool detach) {
		MonoBehaviour mb = c as MonoBehaviour;
		if (mb != null) {
			if (mb.awoken) Call(mb, "OnDestroy", null);
			behaviours.Remove(mb);
			mb.coroutines.Clear(); mb.invokes.Clear();
		}
		if (detach) c.go.components.Remove(c);
		c.destroyed = true;
	}

	static void EndOfFrame() {
		foreach (KeyValuePair<Object, float> d in toDestroy.ToArray()) {
			if (d.Value > Time.time) continue;
			toDestroy.Remove(d);
			if (d.Key) DestroyNow(d.Key);
		}
		if (pendingScene != null) DoLoad();
	}

	internal static void RequestLoad(string name) { pendingScene = name; }
	internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }
	static void DoLoad() {
		string name = pendingScene;
		pendingScene = null;
		if (!builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
		foreach (GameObject go in live.ToArray()) if (go.transform.parent == null && !go.persistent && !go.destroyed) DestroyNow(go);
		toDestroy.Clear();
		Application.loadedLevel = sceneNames.IndexOf(name);
		Application.loadedLevelName = name;
		if (SceneLoaded != null) SceneLoaded(name);
		building = true;
		try { builders[name](); } finally { building = false; }
		foreach (GameObject go in live.ToArray()) if (go.transform.parent == null && go.activeSelf && !go.persistent) Activated(go);
	}

	// ---- messages ----
	static void RunStarts() {
		foreach (MonoBehaviour mb in behaviours.ToArray()) {
			if (mb.started || mb.destroyed || !mb.isActiveAndEnabled || !mb.awoken) continue;
			mb.started = true;
			Call(mb, "Start", null);
		}
	}
	static void Broadcast(string message) {
		foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Call(mb, message, null);
	}
	internal static MethodInfo Find(Type type, string name, int argCount) {
		string key = type.FullName + ":" + name + ":" + argCount;
		MethodInfo m;
		if (methods.TryGetValue(key, out m)) return m;
		for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
			foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (mi.Name == name && mi.GetParameters().Length == argCount) { m = mi; break; }
		methods[key] = m;
		return m;
	}
	/// <summary>Calls a message by name, any access level, as Unity does; an exception is logged, as Unity does.</summary>
	public static object Call(MonoBehaviour mb, string name, object[] args) {
		MethodInfo m = Find(mb.GetType(), name, args == null ? 0 : args.Length);
		if (m == null && args != null) m = Find(mb.GetType(), name, 0);
		if (m == null) return null;
		try {
			object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
			if (r is IEnumerator && (name == "Start" || name.StartsWith("OnTrigger") || name.StartsWith("OnCollision"))) StartCoroutine(mb, (IEnumerator)r);
			return r;
		} catch (TargetInvocationException e) {
			Debug.LogException(e.InnerException);
			return null;
		}
	}

	// ---- coroutines and Invoke ----
	internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
		Coroutine co = new Coroutine { owner = mb };
		if (routine == null) { co.done = true; return co; }
		co.stack.Push(routine);
		mb.coroutines.Add(co);
		Advance(co);
		return co;
	}
	static void RunCoroutines(MonoBehaviour mb, bool endOfFrame) {
		foreach (Coroutine co in mb.coroutines.ToArray()) {
			if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
			if (co.wait is WaitForSeconds && Time.time < co.waitUntil) continue;
			if (co.wait is Coroutine && !((Coroutine)co.wait).done) continue;
			if (co.wait is CustomYieldInstruction && ((CustomYieldInstruction)co.wait).keepWaiting) continue;
			Advance(co);
		}
		mb.coroutines.RemoveAll(c => c.done);
	}
	static void Advance(Coroutine co) {
		while (!co.done && co.stack.Count > 0) {
			IEnumerator top = co.stack.Peek();
			bool more;
			try { more = top.MoveNext(); } catch (Exception e) { Debug.LogException(e); co.done = true; return; }
			if (co.done) return;
			if (!more) { co.stack.Pop(); continue; }
			object yielded = top.Current;
			if (yielded is IEnumerator) { co.stack.Push((IEnumerator)yielded); continue; }
			co.wait = yielded;
			if (yielded is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)yielded).seconds;
			return;
		}
		co.done = true;
	}
	static void RunInvokes(MonoBehaviour mb) {
		foreach (Invocation inv in mb.invokes.ToArray()) {
			if (inv.at > Time.time || !mb.invokes.Contains(inv)) continue;
			if (inv.repeat > 0) inv.at += inv.repeat; else mb.invokes.Remove(inv);
			Call(mb, inv.method, null);
		}
	}
}

}
