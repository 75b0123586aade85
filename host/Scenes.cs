using System;
using System.Collections.Generic;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// The scenes of the build, in build-index order, each with the builder that creates its objects and
/// sets their inspector fields as the scene file would.
/// </summary>
public static partial class Scenes {
	public static readonly string[] Names = { "Start", "AddMessage", "Level_Infinite", "LevelSelect", "NewOpening", "Level_1_ex", "Calibrate", "SailRepair", "EndingScene", "Store", "Title", "Loading", "Level_Infinite_Fixed", "DevLevel", "SailRepair_old", "PopperGame", "Level_FinishLine", "Level_StormCloud", "Level_Tornado", "Level_Blocker", "Level_JustBreath", "Level_Enemies" };

	public static void Register() {
		foreach (string name in Names) {
			MethodInfo m = typeof(Scenes).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
			Engine.AddScene(name, () => { Camera(); m.Invoke(null, null); });
		}
	}

	static void Start() {
		Add<StartSceneController>("StartScene");
	}

	// ---- helpers ----

	static void Camera() {
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
	}

	/// <summary>The scene's PlayerTouchController, with the press, pan, release and flick gestures that it reads.</summary>
	static PlayerTouchController TouchController() {
		PlayerTouchController ptc = Add<PlayerTouchController>("TouchController");
		GameObject touch = ptc.gameObject;
		touch.AddComponent<PressGesture>(); touch.AddComponent<PanGesture>(); touch.AddComponent<ReleaseGesture>(); touch.AddComponent<FlickGesture>();
		return ptc;
	}

	/// <summary>A blank element that fades (a Text with no text, so that --dump lists it by name while it shows), hidden until faded in unless shown.</summary>
	static FadeMeInOut Fade(string name, Transform parent, bool shown = false) {
		GameObject go = new GameObject(name, typeof(UnityEngine.UI.Text));
		go.transform.SetParent(parent, false);
		go.SetActive(shown);
		return go.AddComponent<FadeMeInOut>();
	}

	/// <summary>The UI root (UIController) with the named buttons; fx put as its children go under it.</summary>
	static Transform UI(params string[] buttons) {
		Transform ui = new GameObject("UI").AddComponent<UIController>().transform;
		foreach (string b in buttons) new GameObject(b, typeof(UnityEngine.UI.Button)).transform.SetParent(ui, false);
		return ui;
	}

	/// <summary>A tap dialog of blank popups named "id 1", "id 2", ...; each tap shows the next.</summary>
	static TapTapDialogController Dialog(string id, int popups, Transform parent) {
		TapTapDialogController d = new GameObject(id).AddComponent<TapTapDialogController>();
		d.transform.SetParent(parent, false);
		d.id = id;
		d.popups = new FadeMeInOut[popups];
		for (int i = 0; i < popups; i++) d.popups[i] = Fade(id + " " + (i + 1), d.transform);
		return d;
	}

	/// <summary>A new object holding a T, its unset engine-object fields filled.</summary>
	static T Add<T>(string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		T c = go.AddComponent<T>();
		Fill(c);
		return c;
	}

	/// <summary>Hidden art, as a scene's prompts start: a blank sprite at alpha 0 with an Animator and a FadeMeInOut, holding a T.</summary>
	static T Art<T>(string name, Transform parent = null) where T : Component { return (T)Art(name, parent, typeof(T)); }
	static Component Art(string name, Transform parent, Type type) {
		GameObject go = new GameObject(name, typeof(SpriteRenderer), typeof(Animator), typeof(FadeMeInOut));
		go.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		if (parent != null) go.transform.SetParent(parent, false);
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		if (c is VariableFrameAnim) ((VariableFrameAnim)c).frames = Frames(10);
		return c;
	}

	/// <summary>Blank frames named "0", "1", ...</summary>
	static Sprite[] Frames(int n) {
		Sprite[] frames = new Sprite[n];
		for (int i = 0; i < n; i++) frames[i] = new Sprite { name = i.ToString() };
		return frames;
	}

	/// <summary>Sets each unset public field of c that holds art (a fader, prompt, triggerer, frame animation or button) to new hidden art named after the field, under parent.</summary>
	static void FillArt(Component c, Transform parent) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (Array.IndexOf(ArtTypes, f.FieldType) >= 0 && (UnityEngine.Object)f.GetValue(c) == null) f.SetValue(c, Art(f.Name, parent, f.FieldType));
	}
	static readonly Type[] ArtTypes = { typeof(FadeMeInOut), typeof(FloatySprite), typeof(AnimatorTriggerer), typeof(VariableFrameAnim), typeof(UnityEngine.UI.Button) };

	/// <summary>A new child object of parent holding components of the given types.</summary>
	static GameObject Child(Component parent, string name, params Type[] types) { return Put(name, parent.transform, 0, 0, types); }

	/// <summary>Sets each public field of c that is named among the scene's objects, as the scene file's references would.</summary>
	static void Wire(Component c, Dictionary<string, object> named) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			object v;
			if (named.TryGetValue(f.Name, out v) && f.FieldType.IsInstanceOfType(v)) f.SetValue(c, v);
		}
	}

	/// <summary>The breath indicator at height y, with its inner and outer circles.</summary>
	static PlayerController Indicator(float y) {
		PlayerController indicator = new GameObject("BreathIndicator").AddComponent<PlayerController>();
		indicator.transform.position = new Vector3(0, y, 0);
		indicator.innerCircle = Circle("InnerCircle", indicator.transform);
		indicator.outerCircle = Circle("OuterCircle", indicator.transform);
		Fill(indicator);
		return indicator;
	}

	/// <summary>A breath-indicator circle with its two halves.</summary>
	static BICircleController Circle(string name, Transform parent) {
		BICircleController c = new GameObject(name).AddComponent<BICircleController>();
		c.transform.SetParent(parent, false);
		c.firstHalf = Art<RectTransform>("FirstHalf", c.transform);
		c.secondHalf = Art<RectTransform>("SecondHalf", c.transform);
		return c;
	}

	/// <summary>Fills each unset public field of an engine-object type with the scene's one component of that type, or a new object holding one.</summary>
	static void Fill(Component c) {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			Type t = f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || (UnityEngine.Object)f.GetValue(c) != null) continue;
			if (t == typeof(GameObject)) f.SetValue(c, new GameObject(f.Name));
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) {
				UnityEngine.Object found = UnityEngine.Object.FindObjectOfType(t);
				f.SetValue(c, found ?? new GameObject(f.Name).AddComponent(t));
			}
		}
	}
}
