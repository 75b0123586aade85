/*
 * Scrolls a pool of cloud transforms from startY down to endY. StartScroll installs the per-frame
 * routine, which launches the next cloud in round-robin order every interval and stops launching
 * when its timer runs out. The routine then clears itself once no cloud is still moving.
 */
using UnityEngine;

public class CloudsScroller : MonoBehaviour {
	public Transform[] clouds;
	public float startY = 16.5f;
	public float endY = -16.5f;
	public float speed = 20f;

	protected float scrollTime;

	protected bool[] movings;
	protected float interval;
	protected int currIdx;

	protected float timer;
	protected float startTime;
	protected float intervalTimer;

	protected GlobalSettings.DelegateVoid updateDelegate;

	public void StartScroll(float time){
		// Launching ends half a crossing early. With the defaults a crossing takes 33/20 = 1.65 s,
		// so time 2 launches clouds for 1.175 s.
		timer = startTime = time - scrollTime*0.5f;
		intervalTimer = 0f;
		updateDelegate = new GlobalSettings.DelegateVoid(UpdateScrolling);
	}
	
	void Start (){
		scrollTime = Mathf.Abs((endY-startY)/speed);
		interval = 4.5f/speed;
		movings = new bool[clouds.Length];
		for (int i = 0; i < movings.Length; i++) {
			movings[i] = false;
		}
	}

	void Update () {
		if(updateDelegate != null) {
			updateDelegate();
		}
	}
	protected void UpdateScrolling () {
		bool stillMoving = false;
		for (int i = 0; i < clouds.Length; i++) {
			if(movings[i]) {
				clouds[i].position += Vector3.down * speed * Time.deltaTime;
				if(clouds[i].position.y <= endY) {
					movings[i] = false;
				}
				stillMoving = true;
			}
		}
		timer -= Time.deltaTime;
		intervalTimer -= Time.deltaTime;
		if(timer <= 0f) {
			if(!stillMoving) {
				updateDelegate = null;
			}
			return;
		}
		if(intervalTimer <= 0f) {
			Transform currCloud = clouds[currIdx];
			Vector3 currCloudPos = currCloud.position;
			// intervalTimer is zero or below here, so the cloud starts below startY by the
			// overshoot, which keeps the 4.5-unit spacing even.
			currCloudPos.y = startY + speed*intervalTimer;
			currCloud.position = currCloudPos;
			movings[currIdx] = true;
			currIdx++;
			if(currIdx >= clouds.Length) {
				currIdx = 0;
			}
			intervalTimer += interval;
		}
	}

	protected void Reset () {
		currIdx = 0;
		for (int i = 0; i < clouds.Length; i++) {
			Vector3 currPos = clouds[i].position;
			currPos.y = startY;
			clouds[i].position = currPos;
		}
	}
}
