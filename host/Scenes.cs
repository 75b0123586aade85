using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scenes of the build, in build-index order, each with the builder that creates its objects and
/// sets their inspector fields as the scene file would.
/// </summary>
public static partial class Scenes {
	public static readonly string[] Names = { "Start", "AddMessage", "Level_Infinite", "LevelSelect", "NewOpening", "Level_1_ex", "Calibrate", "SailRepair", "EndingScene", "Level_Infinite_Fixed" };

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

	// ---- helpers ----

	static void Camera() {
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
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
