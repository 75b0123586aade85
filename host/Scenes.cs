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
	public static readonly string[] Names = { "Start", "AddMessage", "Level_Infinite", "LevelSelect", "NewOpening", "Level_1_ex", "Calibrate", "SailRepair", "EndingScene", "SailRepair_old" };

	public static void Register() {
		foreach (string name in Names) {
			MethodInfo m = typeof(Scenes).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
			Engine.AddScene(name, () => { Camera(); if (m != null) m.Invoke(null, null); });
		}
	}

	static void Start() {
		Add<StartSceneController>("StartScene");
	}

	static void AddMessage() {}

	static void Level_Infinite() {
		GameObject touch = Add<PlayerTouchController>("TouchController").gameObject;
		touch.AddComponent<PressGesture>(); touch.AddComponent<PanGesture>(); touch.AddComponent<ReleaseGesture>(); touch.AddComponent<FlickGesture>();
		Add<StarterArrow>("StarterArrow");
	}

	// ---- helpers ----

	static void Camera() {
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
	}

	/// <summary>The touch controller with the gestures it reads.</summary>
	static PlayerTouchController Touch() {
		GameObject touch = Add<PlayerTouchController>("TouchController").gameObject;
		touch.AddComponent<PressGesture>(); touch.AddComponent<PanGesture>(); touch.AddComponent<ReleaseGesture>(); touch.AddComponent<FlickGesture>();
		return touch.GetComponent<PlayerTouchController>();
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
