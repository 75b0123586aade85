/*
 * Moves a target, by default this object, at a constant velocity whose speed is picked at random
 * between speedMin and speedMax. The movement happens in FixedUpdate and can be scaled by the
 * global move timescale. When cycle is set, the object jumps back to its start position each time
 * it has travelled the width of its BoxCollider2D.
 */
using UnityEngine;

public class MovingObstacle : MonoBehaviour {
	public GameObject targetToMove;
	public bool inLocalSpace = true;
	public Vector3 direction;
	public float speedMin;
	public float speedMax;
	public bool useMoveTimeScale;
	public bool cycle;

	protected float distanceToMove;
	protected float speed;
	/// <summary>
	/// Stays at its default, Space.World, unless inLocalSpace is set.
	/// </summary>
	protected Space space;

	//----------------------------------------------------
	//----------------------------------------------------

	// Use this for initialization
	void Start() {
		boxCol2d = GetComponent<BoxCollider2D>();
		speed = Random.Range(speedMin, speedMax);
		// Turns the direction into a velocity whose length equals the chosen speed.
		direction = direction.normalized * speed;
		if (inLocalSpace) {
			space = Space.Self;
		}

		if (targetToMove == null) {
			targetToMove = gameObject;
		}

		if (boxCol2d != null) {
			// The width comes from the BoxCollider2D.
			distanceToMove = boxCol2d.size.x;
		}

		startPos = targetToMove.transform.position;
	}

	void FixedUpdate() {
		if (useMoveTimeScale) {
			targetToMove.transform.Translate(direction * Time.deltaTime * GlobalSettings.moveTimescale, space);
			// Takes off the same length the object has just moved, so distanceToMove is how far is
			// left before the next reset.
			distanceToMove -= (Time.deltaTime * GlobalSettings.moveTimescale * direction.magnitude);
		}
		else {
			targetToMove.transform.Translate(direction * Time.deltaTime, space);
			distanceToMove -= (Time.deltaTime * direction.magnitude);
		}

		if (cycle) {
			DoCycle();
		}
	}

	protected Vector3 startPos;
	protected BoxCollider2D boxCol2d;
	protected void DoCycle() {
		// Without a BoxCollider2D the obstacle never resets.
		if (distanceToMove > 0f || boxCol2d == null)
			return;

		distanceToMove = boxCol2d.size.x;
		// startPos is a world position, so the reset is always in world space, whatever space the
		// movement uses.
		targetToMove.transform.position = startPos;
	}
}
