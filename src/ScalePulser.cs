using UnityEngine;

/// <summary>
/// Scales the target up to its Awake scale times pulseSize, then back down, driven by a per-frame
/// delegate that is null when idle.
/// </summary>
public class ScalePulser : MonoBehaviour {
	
	public GameObject target;
	public float pulseSize = 1.2f;
	public float pulseTime = 0.1f;
	public bool pulseOnStart = true;
	
	protected float pulseUpTime = 0.01f;
	protected float timer = 0f;
	
	protected Vector3 oriScale;
	protected Vector3 pulseScale;
	
	protected GlobalSettings.DelegateVoid updateDelegate = null;
	
	public void Pulse () {
		
		if (target == null) {
			target = gameObject;	
		}
		
		pulseUpTime = (pulseTime)/2.0f;
		timer = (pulseTime)/2.0f;
		
		updateDelegate = PulseUp;
		
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake () {
		
		if (target == null) {
			target = gameObject;	
		}
		
		oriScale = target.transform.localScale;
		// Example: a localScale of (1,1,1) with pulseSize 1.2 gives a pulse scale of
		// (1.2,1.2,1.2).
		pulseScale = oriScale * pulseSize;
		
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
		if (pulseOnStart) {
			Pulse ();		
		}
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
		
		if (updateDelegate != null) {
			updateDelegate ();	
		}
	}
	
	protected void PulseUp () {
		
		timer -= Time.deltaTime;
		if (timer < 0) {
			timer = 0.0f;	
		}
		
		target.transform.localScale = Vector3.Lerp(oriScale, pulseScale, 1.0f - (timer/pulseUpTime));
		
		
		if (timer <= 0) {
			
			timer = pulseTime;
			updateDelegate = PulseDown;
			
		}
		
	}
	
	protected void PulseDown () {
		
		timer -= Time.deltaTime;
		if (timer < 0) {
			timer = 0.0f;	
			// Clearing the delegate ends the pulse, but this frame's Lerp still runs with timer 0
			// and lands exactly on the original scale.
			updateDelegate = null;
		}
		
		target.transform.localScale = Vector3.Lerp(pulseScale, oriScale, 1.0f - (timer/pulseTime));
		
		
	}
	
}
