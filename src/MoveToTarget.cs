using UnityEngine;

public class MoveToTarget : MonoBehaviour
{
	public bool squared = false;
	public bool localPos = true;
	public Vector3 offset = Vector3.zero;
	protected Vector3 targetPos;
	protected Vector3 startPos;
	public void MoveTo(Vector3 pos, float time)
	{
		startTime = time;
		if(localPos)	startPos = transform.localPosition;
		else	startPos = transform.position;
		// The offset is added after the caller's position, so every MoveTo target lands shifted by
		// the same amount.
		targetPos = pos + offset;
		updateDelegate = UpdateMovement;
		timer = 0;
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
		if(updateDelegate != null)
			updateDelegate();
	}
	
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected float timer;
	protected float startTime;
	protected void UpdateMovement()
	{
		timer += Time.deltaTime;
		// Clamping the timer to startTime makes the last frame land exactly on ratio 1 and clears
		// the delegate so movement stops.
		if(timer >= startTime)
		{
			updateDelegate = null;
			timer = startTime;
		}
		float moveRatio = timer / startTime;
		// When squared, the ratio still runs from 0 to 1 but slows toward the target. Example:
		// halfway gives 1-(1-0.5)^2 = 0.75.
		if(squared)
		{
			moveRatio = 1 - moveRatio;	
			moveRatio *= moveRatio;
			moveRatio = 1 - moveRatio;
		}
		if(localPos)	transform.localPosition = Vector3.Lerp(startPos, targetPos, moveRatio);
		else			transform.position = Vector3.Lerp(startPos, targetPos, moveRatio);
	}
}
