/*
 * Lets the player drag an arrow sideways between its start x and maxX and springs it back after
 * release. After HitStart it glides to the given position and then stops all updates.
 */
using UnityEngine;

public class StarterArrow : MonoBehaviour {
	public bool canMove = true;

	protected Vector3 startPos;
	protected bool reBound;

	protected GlobalSettings.DelegateVoid updateDelegate;

	protected float maxX = 5f;

	public void HitStart (Vector3 pos) {
		canMove = false;
		startPos = pos;
		updateDelegate = new GlobalSettings.DelegateVoid (UpdateLerpToFinal);
	}

	public void OnPan () {
		if(!canMove) {
			return;
		}
		Vector3 dMove = PlayerTouchController.GetPTC ().WorldDeltaPos ();
		dMove.y = dMove.z = 0f;
		// The drag is clamped, so with startPos.x 0, x 4.5 and a drag of 1 the arrow moves only
		// 0.5 to reach maxX 5.
		if(dMove.x + transform.position.x < startPos.x) {
			dMove.x = startPos.x - transform.position.x;
		}
		if(dMove.x + transform.position.x > maxX) {
			dMove.x = maxX - transform.position.x;
		}
		transform.position += dMove;
		reBound = false;
	}

	public void OnRelease () {
		if(!canMove) {
			return;
		}
		reBound = true;
	}

	// Use this for initialization
	void Start () {
		startPos = transform.position;
		PlayerTouchController.GetPTC ().AddPanDelegate (OnPan);
		PlayerTouchController.GetPTC ().AddReleaseDelegate (OnRelease);
		updateDelegate = new GlobalSettings.DelegateVoid (UpdateRebound);
	}
	
	void Update () {
		if(updateDelegate != null) {
			updateDelegate ();
		}
	}

	protected void UpdateRebound () {
		if(!reBound) {
			return;
		}
		// Lerping by deltaTime closes that fraction of the gap each frame, an easing that slows as
		// it nears the start point.
		transform.position = Vector3.Lerp (transform.position, startPos, Time.deltaTime);
	}

	protected void UpdateLerpToFinal () {
		transform.position = Vector3.Lerp (transform.position, startPos, Time.deltaTime*5f);
		if(Mathf.Abs ((transform.position - startPos).x) < 0.01) {
			updateDelegate = null;
		}
	}
}
