/*
 * Moves the object along direction at a speed drawn between speedMin and speedMax. After Start or
 * ReInit, direction holds the full velocity, which can decay toward zero.
 */
using UnityEngine;

public class RandomMover : MonoBehaviour 
{
	public Vector3 direction;
	public float speedMin;
	public float speedMax;
	
	public bool useMoveTimeScale = true;
	public bool resetOnEnable = false;
	
	public bool lerpToZero = false;
	public bool inLocalSpace = false;
	protected float speed;
	/// <summary>
	/// This stays at its default, world space, unless inLocalSpace is set.
	/// </summary>
	protected Space space;
	
	protected Vector3 startPos;
	
	public bool scaleWithBreathLength;
	public float standardBreathLength = 3;
	
	public void ReInit()
	{
		speed = Random.Range(speedMin, speedMax);
		// Normalizing first means repeated calls keep the heading and only redraw the speed. With
		// breath scaling, a standard of 3 and an inhale of 6 halve the speed.
		direction = direction.normalized * speed;
		if(inLocalSpace)	space = Space.Self;
		if(scaleWithBreathLength)
			direction *= standardBreathLength / BreathingCalculator.GetInhaleDuration();
	}
	
	protected bool hasStarted = false;
	void OnEnable()
	{
		// OnEnable runs before Start on first enable, so the reset waits until Start has stored
		// startPos.
		if(!hasStarted || !resetOnEnable)	return;
		transform.localPosition = startPos;
	}
	
	void Start () 
	{
		hasStarted = true;
		speed = Random.Range(speedMin, speedMax);
		direction = direction.normalized * speed;
		if(inLocalSpace)	space = Space.Self;
		startPos = transform.localPosition;
		if(scaleWithBreathLength)
			direction *= standardBreathLength / BreathingCalculator.GetInhaleDuration();
	}
	
	void FixedUpdate ()
	{
		if(useMoveTimeScale)
			transform.Translate(direction * Time.deltaTime * GlobalSettings.moveTimescale, space);
		else
			transform.Translate(direction * Time.deltaTime, space);
		
		if(lerpToZero)
			direction = Vector3.Lerp(direction, Vector3.zero, Time.deltaTime * GlobalSettings.moveTimescale);
	}
}
