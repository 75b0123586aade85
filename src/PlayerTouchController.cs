/*
 * Exposes one static instance that turns TouchScript press, pan, release and flick gestures into
 * shared touch state: the current screen position, a world-space pressed position and a touching
 * flag. Start subscribes the handlers to gesture components on the same object, with flick only if
 * present. Each handler updates the state and then calls the delegates registered for its gesture.
 * A press claims a touch id until release frees it, and release resets positions to zero, which
 * callers of GetTapScreenPos can treat as no touch.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using TouchScript.Hit;

// Single point of touch control for:
//	Tap, Drag, Flick (towards my best understanding)
public class PlayerTouchController : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points to this instance, so
	/// destroying an older instance does not wipe a newer one.
	/// </summary>
	protected static PlayerTouchController ptc;

	public static PlayerTouchController GetPTC() {
		return ptc;
	}

	public static UnityEngine.Vector2 GetTapScreenPos() {
		if( ptc == null ) {
			return Vector2.zero;
		} else {
			return ptc.currScreenPos;
		}
	}

	public static UnityEngine.Vector3 GetPressedPos() {
		if( ptc == null ) {
			return Vector3.zero;
		} else {
			return ptc.pressedPos;
		}
	}

	public static bool GetIsTouching() {
		if( ptc == null ) {
			return false;
		} else {
			return ptc.isTouching;
		}
	}

	protected UnityEngine.Vector3 pressedPos = UnityEngine.Vector3.zero;
	protected UnityEngine.Vector2 currScreenPos = UnityEngine.Vector2.zero;

	protected UnityEngine.Vector3 worldDeltaPos = UnityEngine.Vector3.zero;
	protected UnityEngine.Vector2 flickDelta = UnityEngine.Vector2.zero;

	public UnityEngine.Vector2 TapScreenPos() {
		return currScreenPos;
	}

	public UnityEngine.Vector3 PressedPos() {
		return pressedPos;
	}

	public UnityEngine.Vector3 WorldDeltaPos() {
		return worldDeltaPos;
	}

	public UnityEngine.Vector2 FlickScreenDelta() {
		return flickDelta;
	}

	protected GlobalSettings.DelegateVoid pressDelegates = null;
	protected GlobalSettings.DelegateVoid releaseDelegates = null;
	protected GlobalSettings.DelegateVoid panDelegates = null;
	protected GlobalSettings.DelegateVoid flickDelegates = null;
	/// <summary>
	/// Each Add* call appends to the chain for its gesture, and the chain runs once per handled
	/// event.
	/// </summary>
	public void AddPressDelegate( GlobalSettings.DelegateVoid del ) {
		if( pressDelegates == null ) {
			pressDelegates = del;
		} else {
			pressDelegates += del;
		}
	}

	public void AddReleaseDelegate( GlobalSettings.DelegateVoid del ) {
		if( releaseDelegates == null ) {
			releaseDelegates = del;
		} else {
			releaseDelegates += del;
		}
	}

	public void AddPanDelegate( GlobalSettings.DelegateVoid del ) {
		if( panDelegates == null ) {
			panDelegates = del;
		} else {
			panDelegates += del;
		}
	}

	public void AddFlickDelegate( GlobalSettings.DelegateVoid del ) {
		if( flickDelegates == null ) {
			flickDelegates = del;
		} else {
			flickDelegates += del;
		}
	}

	protected bool isTouching = false;

	protected int currTouchId = -1;

	protected void OnPressGesture( object sender, GestureStateChangeEventArgs e ) {
		if( e.State != Gesture.GestureState.Recognized ) {
			return;
		}

		if( currTouchId != -1 ) {
			// already have a touch for this action
			return;
		}

		PressGesture pg = sender as PressGesture;
		// Only the gesture's first active touch is recorded.
		currTouchId = pg.ActiveTouches[ 0 ].Id;

		// The world point uses the camera's near clip plane as depth; the player receives it with
		// reset, so its z comes from the player.
		if( !float.IsNaN( pg.ScreenPosition.x ) )	{
            UnityEngine.Vector3 worldPos = UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(pg.ScreenPosition.x, pg.ScreenPosition.y, UnityEngine.Camera.main.nearClipPlane));
            pressedPos = worldPos;
			PlayerController.AddPressedPos( worldPos, true );
			currScreenPos = pg.ScreenPosition;
		} else {
			return;
		}

		isTouching = true;

		if( pressDelegates != null ) {
			pressDelegates();
		}
	}

	protected void OnReleaseGesture( object sender, GestureStateChangeEventArgs e ) {
		Gesture g = sender as Gesture;
		if( e.State != Gesture.GestureState.Recognized ) {
			return;
		}

		// Release does not compare touch ids, so any recognized release frees the slot for the
		// next press.
		currTouchId = -1;

		pressedPos = UnityEngine.Vector3.zero;
		currScreenPos = UnityEngine.Vector2.zero;
		isTouching = false;
		if( releaseDelegates != null ) {
			releaseDelegates();
		}
	}

	protected void OnPan( object sender, GestureStateChangeEventArgs e ) {
		PanGesture pg = sender as PanGesture;
		if( e.State == Gesture.GestureState.Changed ) {
			worldDeltaPos = pg.WorldDeltaPosition;
			// Pan accumulates world deltas into pressedPos, so it follows the finger in world
			// space from the press point.
			pressedPos += worldDeltaPos;
			currScreenPos = pg.ScreenPosition;
		} else {
			return;
		}

		isTouching = true;
		if( panDelegates != null ) {
			panDelegates();
		}
	}

	protected void OnFlickGesture( object sender, GestureStateChangeEventArgs e ) {
		FlickGesture fg = sender as FlickGesture;
		// A flick updates the screen position and flick vector but leaves isTouching unchanged.
		if( e.State == Gesture.GestureState.Recognized ) {
			flickDelta = fg.ScreenFlickVector;
			currScreenPos = fg.ScreenPosition;
		} else {
			return;
		}

		if( flickDelegates != null ) {
			flickDelegates();
		}
	}

	// Use this for initialization
	void Awake () {
		ptc = this;
	}

	void OnDestroy() {
		if( ptc == this ) {
			ptc = null;
		}
	}
	
	// Use this for initialization
	void Start () {
		PressGesture pressGesture = GetComponent< PressGesture >();
		pressGesture.StateChanged += OnPressGesture;

		PanGesture panGesture = GetComponent< PanGesture >();
		panGesture.StateChanged += OnPan;

		ReleaseGesture releaseGesture = GetComponent< ReleaseGesture >();
		releaseGesture.StateChanged += OnReleaseGesture;

		if( GetComponent< FlickGesture >() != null ) {
			FlickGesture flick = GetComponent<FlickGesture>();
			flick.StateChanged += OnFlickGesture;
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
