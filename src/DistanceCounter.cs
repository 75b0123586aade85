/*
 * Accumulates a distance score from the boat's per-frame rise while counting is on and shows it
 * rounded in a Text. The score is exposed through a static instance set in Awake, and the best
 * value for each scene is kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceCounter : MonoBehaviour {
	protected static DistanceCounter dc;

	public Text scoreText;

	protected float prevY;
	protected float currDistTravelled;

	public Transform boat;

	protected GlobalSettings.DelegateVoid updateDelegate;

	public static float GetDistanceTravelled () {
		if (dc == null) {
			return 0f;
		}
		return dc.currDistTravelled;
	}

	public void SaveBest () {
		// The key includes the scene name, so each level keeps its own best.
		float prevBest = PlayerPrefs.GetFloat ("lastBest_" + Application.loadedLevelName, 0f);
		if (currDistTravelled > prevBest) {
			PlayerPrefs.SetFloat ("lastBest_" + Application.loadedLevelName, currDistTravelled);
		}
	}

	public float GetCurrent () {
		return currDistTravelled;
	}

	public void StartCount () {
		if (boat == null) {
			return;
		}
		prevY = boat.position.y;
		updateDelegate = new GlobalSettings.DelegateVoid (UpdateCount);
	}

	public void StopCount () {
		updateDelegate = null;
	}

	public void AddDistanceTravelled (float distance) {
		currDistTravelled += distance;
		scoreText.text = Mathf.RoundToInt (currDistTravelled).ToString ();
	}

	void OnDestroy () {
		if (dc == this) {
			dc = null;
		}
	}

	void Awake () {
		dc = this;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
		if (updateDelegate != null) {
			updateDelegate ();
		}
	}

	protected void UpdateCount () {
		if(GlobalSettings.gamePaused) {
			return;
		}

		// The board's shift is removed from the boat's movement, so a boat rising 0.5 while
		// deltaMoved.y is 0.2 adds 0.3.
		AddDistanceTravelled (boat.position.y - prevY - BoardSplineMover.deltaMoved.y);
		prevY = boat.position.y;
	}
}
