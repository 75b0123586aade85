/*
 * Animates a two-half radial timer. Both halves start at z = 180, then the first half turns down
 * to 0 and after it the second, each covering 180 degrees in half the given time. Update runs
 * whatever step updateDelegate holds, which moves from the first half to the second and then to
 * null when the timer ends. Start must run first so the FadeMeInOut components, found on each half
 * or its children, are cached for the fade-in at start and the fade-out at the end.
 */
using UnityEngine;

public class BICircleController : MonoBehaviour {
	public RectTransform firstHalf;
	public RectTransform secondHalf;

	protected float timer;
	protected float maxTime;

	protected float rotSpeed;

	protected FadeMeInOut firstFmio;
	protected FadeMeInOut secondFmio;

	protected GlobalSettings.DelegateVoid updateDelegate;

	public void Reset() {
		if(!CheckValid()) {
			return;
		}
		Vector3 halfRot = firstHalf.eulerAngles;
		halfRot.z = 180;
		firstHalf.eulerAngles = halfRot;
		secondHalf.eulerAngles = halfRot;

		if(firstFmio != null) { firstFmio.Reset(); }
		if(secondFmio != null) { secondFmio.Reset(); }
	}

	public void StartRotate(float time) {
		// Degrees per second over the full circle: a time of 4 gives 90, so each 180-degree half
		// takes 2 seconds.
		rotSpeed = 360 / time;
		Reset();

		updateDelegate = new GlobalSettings.DelegateVoid(UpdateFirstHalf);

		if(firstFmio != null) { firstFmio.FadeIn(0.2f); }
		if(secondFmio != null) { secondFmio.FadeIn(0.2f); }
	}

	public void FadeOut(float time = 0.5f) {
	}

	void Start () {
		firstFmio = firstHalf.GetComponent<FadeMeInOut>();
		if(firstFmio == null) { firstFmio = firstHalf.GetComponentInChildren<FadeMeInOut>(); }
		secondFmio = secondHalf.GetComponent<FadeMeInOut>();
		if(secondFmio == null) { secondFmio = secondHalf.GetComponentInChildren<FadeMeInOut>(); }
	}
	
	void Update () {
		if(updateDelegate != null) {
			updateDelegate();
		}
	}

	protected void UpdateFirstHalf() {
		Vector3 firstRot = firstHalf.eulerAngles;
		firstRot.z -= Time.deltaTime * rotSpeed;
		// On overshoot the negative remainder carries over to the second half, so no rotation is
		// lost. For example, z reaching -3 clamps the first half to 0 and moves the second from
		// 180 to 177.
		if(firstRot.z < 0) {
			float remainDegree = firstRot.z;
			firstRot.z = 0;
			updateDelegate = new GlobalSettings.DelegateVoid(UpdateSecondHalf);

			Vector3 secondRot = secondHalf.eulerAngles;
			secondRot.z += remainDegree;
			secondHalf.eulerAngles = secondRot;
		}
		firstHalf.eulerAngles = firstRot;
	}

	protected void UpdateSecondHalf() {
		Vector3 secondRot = secondHalf.eulerAngles;
		secondRot.z -= Time.deltaTime * rotSpeed;
		// Reaching 0 on the second half ends the timer: the delegate is cleared and both halves
		// fade out.
		if(secondRot.z < 0) {
			secondRot.z = 0;
			updateDelegate = null;

			if(firstFmio != null) { firstFmio.FadeOut(0.2f); }
			if(secondFmio != null) { secondFmio.FadeOut(0.2f); }
		}
		secondHalf.eulerAngles = secondRot;
	}

	protected bool CheckValid() {
		if(firstHalf == null || secondHalf == null) {
			return false;
		}
		return true;
	}
}
