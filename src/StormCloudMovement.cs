/*
 * Moves a storm cloud along a curved path to its target, stepped each frame by the movement
 * delegate, and can switch it to a straight move towards any point. moveTimer holds the time left
 * on the current move, and the controller checks it to tell when a move is done. When the breath
 * timer is running, speed is chosen so that the curve ends one second after that timer runs out.
 */
using UnityEngine;

public class StormCloudMovement : EnemyMovementController {

	protected float accelY;
	protected float accelX;
	protected float speedX;
	protected float speedY;
	protected float moveTimer;

	protected static float maxRight = 10f;

	public float GetTimer() {
		return moveTimer;
	}

	public void MoveStraightHere(Vector3 pos) {
		target = pos;
		movementDelegate = DoStraightMovement;

		direction = target - transform.position;
		direction.Normalize();

		// The planned move time, which GetTimer reports.
		moveTimer = Vector3.Distance(target, transform.position) / speed;
	}

	public override void Init(GameObject targetMove) {
		Init(targetMove.transform.position);
		Debug.Log(targetMove.name);
	}

	public override void Init(Vector3 targetPos, int randomSeed = -1) {
		base.Init(targetPos);

		Debug.Log("SeED " + randomSeed);

		float dist = Vector3.Distance(transform.position, target);

		if (BreathController.S_GetTimer() > 0) {
			// Sets the speed so the trip takes one second longer than the breath timer has left.
			speed = dist / (BreathController.S_GetTimer() + 1f);
		}

		Debug.Log("SPEED " + speed + " " + BreathController.S_GetTimer());

		float moveDur = dist / speed;
		moveTimer = moveDur;
		float halfDur = moveDur * 0.5f;

		accelY = accelX = 0f;

		speedX = (target.x - transform.position.x) / moveDur;
		speedY = (target.y - transform.position.y) / moveDur;

		float halfYScreen = GlobalSettings.screenSizeInWorld.y * 0.5f;
		float halfXScreen = halfYScreen * 9f / 16f;

		float maxRight = 10;
		float maxLeft = 0;

		if (randomSeed != -1) {
			// Seeding the shared Random makes each cloud's curve choices repeatable.
			Random.seed = randomSeed;
		}

		//curve up right
		if (Random.Range(0f, 1f) > 0.5f) {
			float randMultip = Random.Range(0.5f, 1f);
			maxLeft = randMultip * maxLeft;
			maxLeft *= 0.5f;

			float leftAccel = -2 * maxLeft / halfDur;
			accelX += leftAccel;
			speedX += -leftAccel * halfDur;
		}

		//curve down left
		float randAmt = Random.Range(0f, 1f);
		randAmt = 0.8f;
		maxRight = randAmt * maxRight;
		maxRight *= 0.5f;

		// The sideways push adds a bulge in +x that cancels out by the end. With speed raised by
		// 2m and acceleration of -2m/h, the extra offset is 2mt - mt²/h, which is zero at t = 2h
		// and peaks at m × h. Here m = 4, so a 4s move bulges 8 units at its midpoint.
		float rightAccel = -2 * maxRight / halfDur;
		accelX += rightAccel;
		speedX += -rightAccel * halfDur;

		Debug.Log("rand " + randAmt);
		movementDelegate = DoCurveMovement;
		// Keeps the cloud's current depth.
		target.z = transform.position.z;
	}

	protected override void UpdateBehaviour() {
	}

	protected override void UpdateHoldingMovement() {
		if (currState == STATE.HOLDING) {
		}
	}

	protected override void DoMovement(bool ignoreHold = false) {
		if (movementDelegate != null)
			movementDelegate();
	}

	protected void DoCurveMovement() {
		if (moveTimer < 0)
			return;

		// Time is scaled the same way as the steps below, so the timer runs out when the path
		// ends.
		moveTimer -= Time.deltaTime * GlobalSettings.moveTimescale * speedScale;

		direction = new Vector3(speedX, speedY, 0).normalized;

		Vector3 pos = transform.position;

		pos.x += speedX * Time.deltaTime * GlobalSettings.moveTimescale * speedScale;
		pos.y += speedY * Time.deltaTime * GlobalSettings.moveTimescale * speedScale;

		transform.position = pos;

		// Velocity is updated after the position step, so this is simple per-frame Euler
		// integration.
		speedX += accelX * Time.deltaTime * GlobalSettings.moveTimescale * speedScale;
		speedY += accelY * Time.deltaTime * GlobalSettings.moveTimescale * speedScale;
	}

	protected void DoStraightMovement() {
		moveTimer -= Time.deltaTime * GlobalSettings.moveTimescale * speedScale;
		transform.position = Vector3.MoveTowards(transform.position, target,
												 speed * Time.deltaTime * GlobalSettings.moveTimescale * speedScale);
	}
}
