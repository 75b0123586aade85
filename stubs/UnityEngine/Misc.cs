// Stand-in for Unity's Handheld and Gizmos (UnityEngine): Vibrate logs a line; Gizmos draw nothing.
namespace UnityEngine {

public static class Handheld {
	public static void Vibrate() { Debug.Log("Vibrate"); }
}

public static class Gizmos {
	public static void DrawLine(Vector3 from, Vector3 to) {}
	public static void DrawSphere(Vector3 center, float radius) {}
}

}
