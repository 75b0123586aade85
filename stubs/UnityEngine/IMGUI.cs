// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUILayout, GUISkin, GUIStyle, GUIText, ScriptableObject; nothing is drawn, the host clicks buttons by label and types text.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine {

public class ScriptableObject : Object {
	public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	public static ScriptableObject CreateInstance(Type type) { ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true); so.name = ""; return so; }
	public static ScriptableObject CreateInstance(string className) {
		Type type = typeof(ScriptableObject).Assembly.GetType("UnityEngine." + className);
		foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()) if (type == null) type = a.GetType(className);
		if (type != null && typeof(ScriptableObject).IsAssignableFrom(type)) return CreateInstance(type);
		Debug.LogWarning("Instance of " + className + " couldn't be created because there is no script with that name.");
		return null;
	}
}

public class GUIStyle {}

public class GUISkin : ScriptableObject {
	public GUIStyle button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle();
}

public class GUIText : Behaviour {
	public string text = "";
}

public static class GUILayout {
	public static bool Button(string text, GUIStyle style) { Engine.guiShown.Add("[" + text + "]"); return IMGUI.Clicked(text); }
	public static void Label(string text, GUIStyle style) { Engine.guiShown.Add(text); }
	public static string TextField(string text, int maxLength, GUIStyle style) {
		Engine.guiShown.Add("<" + text + ">");
		if (Engine.typedText == null || IMGUI.fields++ != Engine.focusedField) return text;
		string typed = Engine.typedText;
		Engine.typedText = null;
		return maxLength > 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
	}
	public static bool Toggle(bool value, string text) { Engine.guiShown.Add((value ? "[x] " : "[ ] ") + text); return IMGUI.Clicked(text) ? !value : value; }
	public static void BeginArea(Rect screenRect) {}
	public static void EndArea() {}
	public static void BeginVertical() {}
	public static void EndVertical() {}
	public static void BeginHorizontal() {}
	public static void EndHorizontal() {}
	public static void FlexibleSpace() {}
}

// Stand-in only: the pass that calls OnGUI once a frame, hooked into the engine when this assembly loads.
internal static class IMGUI {
#pragma warning disable CA2255 // the stand-in engine hooks its IMGUI pass when its assembly loads
	[ModuleInitializer]
	internal static void Register() { Engine.GuiPass += Pass; }
#pragma warning restore CA2255

	internal static int fields;

	internal static void Pass() {
		Engine.guiShown.Clear(); fields = 0;
		foreach (MonoBehaviour mb in Engine.Behaviours())
			if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Engine.Call(mb, "OnGUI", null);
		// A click on a label that no control showed this frame is dropped, as a click on empty screen is.
		foreach (string label in Engine.guiClicks) Debug.LogWarning("GUI: no control labelled '" + label + "'");
		Engine.guiClicks.Clear();
	}

	internal static bool Clicked(string label) { return Engine.guiClicks.Remove(label); }
}

}
