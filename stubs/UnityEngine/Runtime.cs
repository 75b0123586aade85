// Stand-in for Unity's Time, Input, Screen, Camera, Application, Debug, QualitySettings, Resources, yield instructions and attributes (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine {

public static class Time {
	/// <summary>
	/// timeSinceLevelLoad is never advanced here, so it stays 0. In Unity it counts the seconds
	/// since the last level load.
	/// </summary>
	public static float deltaTime, unscaledDeltaTime, time, unscaledTime, realtimeSinceStartup, timeSinceLevelLoad;
	public static float timeScale = 1f, fixedDeltaTime = 0.02f;
	public static int frameCount;
	internal static void Advance(float dt) {
		unscaledDeltaTime = dt; deltaTime = dt * timeScale;
		time += deltaTime; unscaledTime += dt; realtimeSinceStartup += dt; frameCount++;
	}
	internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; timeScale = 1; frameCount = 0; }
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public enum KeyCode { None, Escape, Menu, Space, Return }

public struct Touch {
	public int fingerId;
	public Vector2 position, deltaPosition;
	public TouchPhase phase;
	public int tapCount;
}

public static class Input {
	static bool down, wasDown;
	static Vector2 pos, lastPos;
	static readonly List<KeyCode> keysDown = new List<KeyCode>(), pendingKeys = new List<KeyCode>();
	static Touch touch;
	static int fingerId;

	internal static void Set(bool isDown, float x, float y) { down = isDown; if (isDown) pos = new Vector2(x, y); }
	internal static void QueueKey(KeyCode k) { pendingKeys.Add(k); }
	internal static void Reset() { down = wasDown = false; keysDown.Clear(); pendingKeys.Clear(); }
	internal static void BeginFrame() {
		keysDown.Clear(); keysDown.AddRange(pendingKeys); pendingKeys.Clear();
		if (down && !wasDown) { fingerId++; touch.phase = TouchPhase.Began; lastPos = pos; }
		else if (down) touch.phase = pos != lastPos ? TouchPhase.Moved : TouchPhase.Stationary;
		else if (wasDown) touch.phase = TouchPhase.Ended;
		touch.fingerId = fingerId; touch.deltaPosition = pos - lastPos; touch.position = pos; touch.tapCount = 1;
		lastPos = pos;
	}
	internal static void EndFrame() { wasDown = down; }

	public static int touchCount { get { return down || wasDown ? 1 : 0; } }
	/// <summary>
	/// This stub ignores i and returns its one simulated touch, even when touchCount is 0. Unity
	/// returns the touch at index i.
	/// </summary>
	public static Touch GetTouch(int i) { return touch; }
	public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { touch }; } }
	public static Vector3 mousePosition { get { return pos; } }
	/// <summary>
	/// Only button 0, the single simulated pointer, is ever reported here, so buttons 1 and 2
	/// always read false, unlike Unity.
	/// </summary>
	public static bool GetMouseButton(int b) { return b == 0 && down; }
	public static bool GetMouseButtonDown(int b) { return b == 0 && down && !wasDown; }
	public static bool GetMouseButtonUp(int b) { return b == 0 && !down && wasDown; }
	public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
}

public static class Screen {
	public static int width = 1080, height = 1920;
	public static float dpi = 440;
}

public class Camera : Behaviour {
	public bool orthographic = true;
	public float orthographicSize = 9.6f, nearClipPlane = 0.3f, farClipPlane = 1000f;
	public Color backgroundColor;
	public float aspect { get { return (float)Screen.width / Screen.height; } }
	public int pixelWidth { get { return Screen.width; } }
	public int pixelHeight { get { return Screen.height; } }
	public static Camera main {
		get {
			foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
			return null;
		}
	}
	/// <summary>
	/// Both conversions treat the camera as orthographic and unrotated, whatever orthographic and
	/// transform.rotation say. Unity also handles perspective and rotated cameras.
	/// </summary>
	public Vector3 ScreenToWorldPoint(Vector3 p) {
		Vector3 c = transform.position;
		return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
	}
	public Vector3 WorldToScreenPoint(Vector3 w) {
		Vector3 c = transform.position;
		return new Vector3(((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, w.z - c.z);
	}
}

public static class QualitySettings { public static int vSyncCount = 1; }

public static class Application {
	public static int targetFrameRate = -1;
	public static int loadedLevel = -1;
	public static string loadedLevelName = "";
	public static string version { get { return Environment.GetEnvironmentVariable("APP_VERSION") ?? "1.0"; } }
	public static bool isEditor { get { return false; } }
	public static void LoadLevel(string name) { Engine.RequestLoad(name); }
	public static void LoadLevel(int index) {
		string name = Engine.SceneName(index);
		if (name == null) Debug.LogError("Scene #" + index + " couldn't be loaded because it has not been added to the build settings");
		else Engine.RequestLoad(name);
	}
	/// <summary>
	/// OpenURL and Quit only write a log line here. Unity opens the address and closes the player.
	/// </summary>
	public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	public static void Quit() { Debug.Log("Application.Quit"); }
}

public static class Debug {
	public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("DEBUG_BUILD") != "0"; } }
	public static void Log(object message) { Engine.Output(string.Format("[{0,7:0.00}] {1}", Time.time, message)); }
	public static void Log(object message, Object context) { Log(message); }
	public static void LogWarning(object message) { Log("Warning: " + message); }
	public static void LogWarning(object message, Object context) { LogWarning(message); }
	public static void LogError(object message) { Log("Error: " + message); }
	public static void LogError(object message, Object context) { LogError(message); }
	public static void LogException(Exception e) { Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim()); }
}

public static class Resources {
	public static T[] LoadAll<T>(string path) where T : Object {
		List<T> l = new List<T>();
		List<Object> found;
		if (Engine.resources.TryGetValue(path, out found)) foreach (Object o in found) if (o is T) l.Add((T)o);
		return l.ToArray();
	}
	public static T Load<T>(string path) where T : Object { T[] all = LoadAll<T>(path); return all.Length > 0 ? all[0] : null; }
	public static void UnloadUnusedAssets() {}
}

public class YieldInstruction {}
public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
public class WaitForEndOfFrame : YieldInstruction {}
public class WaitForFixedUpdate : YieldInstruction {}
public abstract class CustomYieldInstruction : System.Collections.IEnumerator {
	public abstract bool keepWaiting { get; }
	public object Current { get { return null; } }
	public bool MoveNext() { return keepWaiting; }
	public void Reset() {}
}

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute {}
[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute {}
[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) {} }

}
