using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the game as Unity's player would: loads a scene, runs frames of 1/30 s and hands over the
/// input script's actions at their game times.
/// </summary>
public class Player {
	public const float FrameTime = 1f / 30f;
	readonly List<KeyValuePair<float, string>> actions = new List<KeyValuePair<float, string>>();
	readonly List<Action> nextFrame = new List<Action>();

	static Dictionary<FieldInfo, object> gameStatics;

	/// <summary>A new run, as a new start of the app: the engine is cleared, the game's static fields set back to their first values, the scenes registered and prefs read again from PLAYERPREFS_FILE.</summary>
	public Player(string input = null) {
		Engine.Reset();
		IEnumerable<FieldInfo> statics = typeof(StartSceneController).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (gameStatics == null) gameStatics = statics.ToDictionary(f => f, f => f.GetValue(null));
		else foreach (KeyValuePair<FieldInfo, object> f in gameStatics) f.Key.SetValue(null, f.Value);
		Engine.ReloadPrefs();
		Engine.SceneLoaded = name => Engine.Output(string.Format("[{0,7:0.00}] Loaded scene {1}", Time.time, name));
		Scenes.Register();
		foreach (string part in (input ?? "").Split(';')) {
			string a = part.Trim();
			if (a.Length == 0) continue;
			int sp = a.IndexOf(' ');
			actions.Add(new KeyValuePair<float, string>(float.Parse(sp < 0 ? a : a.Substring(0, sp), CultureInfo.InvariantCulture), sp < 0 ? "" : a.Substring(sp + 1).Trim()));
		}
		actions.Sort((x, y) => x.Key.CompareTo(y.Key));
	}

	public void Start(string scene = null) { Engine.LoadNow(scene ?? Scenes.Names[0]); }

	/// <summary>Runs frames until the given seconds have passed (unscaled: frames go on while the game is paused).</summary>
	public void Run(float seconds) {
		float end = Time.unscaledTime + seconds - FrameTime / 2;
		while (Time.unscaledTime < end) {
			foreach (Action a in nextFrame.ToArray()) { nextFrame.Remove(a); a(); }
			while (actions.Count > 0 && actions[0].Key <= Time.unscaledTime + FrameTime / 2) {
				string a = actions[0].Value;
				actions.RemoveAt(0);
				Do(a);
			}
			Engine.Step(FrameTime);
		}
	}

	/// <summary>Saves the prefs, as Unity does when the app quits.</summary>
	public void Quit() { PlayerPrefs.Save(); }

	public void Do(string action) {
		string[] w = action.Split(new[] { ' ' }, 2);
		string rest = w.Length > 1 ? w[1] : "";
		float[] xy = rest.Split(' ').Where(s => s.Length > 0).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f).ToArray();
		switch (w[0]) {
		case "press": Engine.Touch(true, xy[0], xy[1]); break;
		case "move": Engine.Touch(true, xy[0], xy[1]); break;
		case "release": Engine.Touch(false, 0, 0); break;
		case "tap": Engine.Touch(true, xy[0], xy[1]); nextFrame.Add(() => Engine.Touch(false, 0, 0)); break;
		case "key": Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest.Trim())); break;
		case "call": Call(rest); break;
		case "gui": Engine.Gui(rest); break;
		case "type": Engine.Type(rest); Field(rest); break;
		case "field": Engine.Focus((int)xy[0]); break;
		case "toggle": {
			UnityEngine.UI.Toggle t = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>().FirstOrDefault(x => x.name == rest && x.interactable);
			if (t == null) Debug.LogError("toggle: no active " + rest); else t.isOn = !t.isOn;
			break;
		}
		case "web": { string[] pathAndArgs = rest.Split(new[] { ' ' }, 2); Engine.Web(pathAndArgs[0], pathAndArgs.Length > 1 ? pathAndArgs[1] : ""); break; }
		default: Debug.LogError("Unknown input action: " + action); break;
		}
	}

	/// <summary>Types into the active, interactable uGUI InputField, if one shows.</summary>
	static void Field(string text) {
		UnityEngine.UI.InputField f = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>().FirstOrDefault(x => x.interactable);
		if (f != null) f.text = text;
	}

	/// <summary>Calls a public method of the active component of that type (else of an inactive one), as a button or animation event wired in the scene would.</summary>
	void Call(string rest) {
		string[] w = rest.Split(new[] { ' ' }, 2);
		int dot = w[0].LastIndexOf('.');
		string typeName = w[0].Substring(0, dot), method = w[0].Substring(dot + 1);
		Type type = typeof(StartSceneController).Assembly.GetType(typeName) ?? typeof(Engine).Assembly.GetType("UnityEngine." + typeName);
		UnityEngine.Object target = type == null ? null : UnityEngine.Object.FindObjectOfType(type) ?? Engine.FindInactive(type);
		if (target == null) { Debug.LogError("call: no active " + typeName); return; }
		MethodInfo m = type.GetMethods().First(mi => mi.Name == method && mi.GetParameters().Length == (w.Length > 1 ? 1 : 0) && (w.Length == 1 || typeof(IConvertible).IsAssignableFrom(mi.GetParameters()[0].ParameterType)));
		object[] args = w.Length > 1 ? new[] { Convert.ChangeType(w[1], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
		try { m.Invoke(target, args); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	/// <summary>The texts the player sees, the IMGUI controls of the last frame and the stored prefs, for --dump.</summary>
	public IEnumerable<string> Dump() {
		yield return "-- Texts";
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()) if (t.enabled) yield return t.name + ": " + t.text;
		foreach (GUIText t in UnityEngine.Object.FindObjectsOfType<GUIText>()) if (t.enabled) yield return t.name + ": " + t.text;
		yield return "-- GUI";
		foreach (string c in Engine.GuiShown()) yield return c;
		yield return "-- PlayerPrefs";
		foreach (KeyValuePair<string, object> p in Engine.Prefs().OrderBy(p => p.Key, StringComparer.Ordinal))
			yield return string.Format(CultureInfo.InvariantCulture, "{0} = {1}", p.Key, p.Value);
	}
}
