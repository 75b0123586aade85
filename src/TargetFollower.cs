using UnityEngine;

public class TargetFollower : MonoBehaviour {
	
	public GameObject target;
	public Vector3 offset;
	
	protected Vector3 startPos;
	protected bool following = false;
	
	public void StartFollowing () {
		
		if (target == null) {
			return;	
		}
		
		following = true;
		
	}
	
	public void StopFollowing (bool returnToStart = false) {
		
		following = false;
		if (returnToStart) {
			transform.position = startPos;	
		}
		
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake () {
		
		// Captured once on Awake; StopFollowing(true) snaps back here.
		startPos = transform.position;
		
	}

	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
	
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
		
		if (following) {
			// Copies the target position plus offset with no smoothing; the target must stay alive
			// while following.
			transform.position = target.transform.position + offset;
		}
		
	}
	
}
