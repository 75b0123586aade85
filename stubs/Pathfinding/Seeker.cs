// Stand-in for the A* Pathfinding Project's Seeker and Path (3.x): a straight path from start to end, called back in the seeker's next Update.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {
	public delegate void OnPathDelegate(Path p);

	public class Path {
		public List<Vector3> vectorPath = new List<Vector3>();
	}
}

/// <summary>A new request replaces one still waiting, whose callback then never runs, as in A*.</summary>
public class Seeker : MonoBehaviour {
	Pathfinding.Path pending;
	Pathfinding.OnPathDelegate pendingCallback;

	public Pathfinding.Path StartPath(Vector3 start, Vector3 end, Pathfinding.OnPathDelegate callback) {
		pending = new Pathfinding.Path();
		pending.vectorPath.Add(start);
		pending.vectorPath.Add(end);
		pendingCallback = callback;
		return pending;
	}

	void Update() {
		if (pending == null) return;
		Pathfinding.Path p = pending;
		Pathfinding.OnPathDelegate cb = pendingCallback;
		pending = null; pendingCallback = null;
		if (cb != null) cb(p);
	}
}
