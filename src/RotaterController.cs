/*
 * Spins the object about z at currSpeed degrees per second, optionally easing the speed toward
 * zero.
 */
using UnityEngine;

public class RotaterController : MonoBehaviour
{
	public bool rotate = false;
	public bool lerpToZero = false;
	public bool startRandom = false;
	public bool randomDirection = false;
	public bool useMoveTimeScale = false;
	public bool scaleWithBreathLength = false;
	public float speed = 45;
	public float lerpSpeed = 5;
	protected float currSpeed;
	public float standardBreathLength = 3;
	
	public void StartRotate(float spd = 0, bool lerpToZero = false, bool randomDirection = false)
	{
		this.randomDirection = randomDirection;
		if(randomDirection && Random.Range(0.0f, 1.0f) > 0.5f)	spd *= -1;
		// A zero spd keeps the current speed. Because 0 * -1 is 0, randomDirection has no effect
		// in that case.
		if(spd != 0)	currSpeed = speed = spd;
		currSpeed = speed;
		rotate = true;
		this.lerpToZero = lerpToZero;
	}
	
	void Start () 
	{
		// Start draws the direction once. Breath scaling changes only currSpeed, and a later
		// StartRotate resets currSpeed from speed without it.
		if(randomDirection && Random.Range(0.0f, 1.0f) > 0.5f)	speed *= -1;
		currSpeed = speed;
		if(startRandom)
		{
			Vector3 euler = transform.eulerAngles;
			euler.z = Random.Range(0.0f, 360.0f);
			transform.eulerAngles = euler;
		}
		if(scaleWithBreathLength)
			currSpeed *= standardBreathLength / BreathingCalculator.GetInhaleDuration();
	}
	
	void Update ()
	{
		if(rotate)
		{
			Vector3 euler = transform.eulerAngles;
			if(useMoveTimeScale)
				euler.z += Time.deltaTime * currSpeed * GlobalSettings.moveTimescale;
			else
				euler.z += Time.deltaTime * currSpeed;
			// This keeps the angle within 0 to 360 in either direction.
			if(euler.z > 360)
				euler.z -= 360;
			if(euler.z < 0)
				euler.z += 360;
			transform.eulerAngles = euler;
			if(lerpToZero)
			{
				// Each frame removes the fraction deltaTime*lerpSpeed of the speed. Example: 45
				// with lerpSpeed 5 over 0.02 s becomes 40.5.
				if(useMoveTimeScale)
					currSpeed = Mathf.Lerp(currSpeed, 0, Time.deltaTime * lerpSpeed * GlobalSettings.moveTimescale);
				else
					currSpeed = Mathf.Lerp(currSpeed, 0, Time.deltaTime * lerpSpeed);
			}
		}
	}
}
