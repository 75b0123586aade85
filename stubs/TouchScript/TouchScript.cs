// Stand-in for TouchScript (pre-8 API): Press, Release, Pan and Flick gestures that read the stand-in Input each frame and raise StateChanged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript {
	/// <summary>A finger the gestures track.</summary>
	public interface ITouch {
		int Id { get; }
	}

	internal class TouchPoint : ITouch {
		public int Id { get; set; }
	}
}

namespace TouchScript.Hit {
	// src only imports this namespace (PlayerTouchController.cs:4); the hit result type keeps it in the assembly.
	public interface ITouchHit {}
}

namespace TouchScript.Gestures {
	public class GestureStateChangeEventArgs : EventArgs {
		public Gesture.GestureState PreviousState { get; private set; }
		public Gesture.GestureState State { get; private set; }
		public GestureStateChangeEventArgs(Gesture.GestureState state, Gesture.GestureState previousState) { State = state; PreviousState = previousState; }
	}

	/// <summary>Base gesture: follows the first finger of the stand-in Input; a finished gesture goes back to Possible in the next frame.</summary>
	public abstract class Gesture : MonoBehaviour {
		public enum GestureState { Possible, Began, Changed, Ended, Cancelled, Failed, Recognized = Ended }

		public event EventHandler<GestureStateChangeEventArgs> StateChanged;

		GestureState state = GestureState.Possible;
		TouchPoint current;
		readonly List<ITouch> activeTouches = new List<ITouch>();
		Vector2 screenPosition = new Vector2(float.NaN, float.NaN);

		public GestureState State { get { return state; } }
		public IList<ITouch> ActiveTouches { get { return activeTouches.AsReadOnly(); } }
		/// <summary>The finger's position, or where it was lifted; NaN before any touch.</summary>
		public Vector2 ScreenPosition { get { return screenPosition; } }

		protected void setState(GestureState value) {
			GestureState previous = state;
			state = value;
			if (StateChanged != null) StateChanged(this, new GestureStateChangeEventArgs(value, previous));
		}

		void Update() {
			if (state == GestureState.Ended || state == GestureState.Failed || state == GestureState.Cancelled) setState(GestureState.Possible);
			if (Input.touchCount == 0) return;
			Touch t = Input.GetTouch(0);
			if (t.phase == TouchPhase.Began) {
				current = new TouchPoint { Id = t.fingerId };
				activeTouches.Clear();
				activeTouches.Add(current);
				screenPosition = t.position;
				touchBegan();
				return;
			}
			// A finger that went down before this gesture was watching is not its own.
			if (current == null || current.Id != t.fingerId) return;
			screenPosition = t.position;
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
				activeTouches.Clear();
				current = null;
				touchEnded();
			} else touchMoved(t.deltaPosition);
		}

		protected virtual void touchBegan() {}
		/// <summary>Each frame the finger is down after it went down (delta zero while it rests).</summary>
		protected virtual void touchMoved(Vector2 delta) {}
		protected virtual void touchEnded() {}
	}

	/// <summary>Recognized when the finger goes down.</summary>
	public class PressGesture : Gesture {
		protected override void touchBegan() { setState(GestureState.Recognized); }
	}

	/// <summary>Recognized when the finger is lifted.</summary>
	public class ReleaseGesture : Gesture {
		protected override void touchEnded() { setState(GestureState.Recognized); }
	}

	/// <summary>Began on the first movement (followed by Changed in the same frame, so that movement is not lost), Changed on each later movement, Ended on release.</summary>
	public class PanGesture : Gesture {
		public Vector3 WorldDeltaPosition { get; private set; }

		protected override void touchBegan() { WorldDeltaPosition = Vector3.zero; }
		protected override void touchMoved(Vector2 delta) {
			if (delta == Vector2.zero) return;
			Camera cam = Camera.main;
			WorldDeltaPosition = cam == null ? Vector3.zero : cam.ScreenToWorldPoint(ScreenPosition) - cam.ScreenToWorldPoint(ScreenPosition - delta);
			if (State == GestureState.Possible) setState(GestureState.Began);
			setState(GestureState.Changed);
		}
		protected override void touchEnded() {
			WorldDeltaPosition = Vector3.zero;
			setState(State == GestureState.Began || State == GestureState.Changed ? GestureState.Ended : GestureState.Failed);
		}
	}

	/// <summary>Recognized on release when the finger moved at least MinDistance pixels within the last FlickTime seconds (unscaled).</summary>
	public class FlickGesture : Gesture {
		const float FlickTime = 0.15f, MinDistance = 100f;
		public Vector2 ScreenFlickVector { get; private set; }

		readonly List<KeyValuePair<float, Vector2>> moves = new List<KeyValuePair<float, Vector2>>();

		protected override void touchBegan() { moves.Clear(); }
		protected override void touchMoved(Vector2 delta) {
			if (delta != Vector2.zero) moves.Add(new KeyValuePair<float, Vector2>(Time.unscaledTime, delta));
		}
		protected override void touchEnded() {
			float since = Time.unscaledTime - FlickTime - 0.001f;
			Vector2 sum = Vector2.zero;
			foreach (KeyValuePair<float, Vector2> m in moves) if (m.Key >= since) sum += m.Value;
			moves.Clear();
			if (sum.magnitude < MinDistance) { setState(GestureState.Failed); return; }
			ScreenFlickVector = sum;
			setState(GestureState.Recognized);
		}
	}
}

namespace TouchScript.Gestures.Simple {
	// src only imports this namespace (PlayerTouchController.cs:3); the library's simple pan lives here.
	public class SimplePanGesture : PanGesture {}
}
