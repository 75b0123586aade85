/*
 * Runs a basic enemy through EnemyController, choosing each frame between a standard advance and a
 * holding drift. UpdateBehaviour sets movementDelegate and UpdateMovement calls it, so Init must
 * run first to give the delegate a value.
 */
using UnityEngine;

// A basic enemy; designed for histogram usage
public class StandardEnemyController : EnemyController {

	protected enum STATE {ATTACKING, HOLDING}
	protected STATE currState = STATE.ATTACKING;

	protected GlobalSettings.DelegateVoid movementDelegate;
	protected Vector3 holdingDir;

	public override void Init(float life, float speed, Vector3 direction, GameObject lifebar, GameObject target = null) {
		// The target argument is not forwarded; null is passed instead.
		base.Init(life, speed, direction, lifebar, null);
		currState = STATE.ATTACKING;

		movementDelegate = UpdateStandardMovement;
	}
		
	#region BEHAVIOUR METHODS

	protected override void UpdateBehaviour() {
		// NOTE: ADJUST MOVEMENT DELEGATES BASED ON UPDATE LOGIC
		if (GlobalSettings.enemyHold) {
			// Switch to holding once close to the player
			if (movementDelegate != UpdateHoldingMovement && 
				Vector3.Distance(this.transform.position, PlayerController.GetPlayerPos()) < 2f) {
				// Holding starts only within 2 units of the player; enemies farther away keep
				// their current delegate.
				movementDelegate = UpdateHoldingMovement;
			}
		} else {
			movementDelegate = UpdateStandardMovement;
		}
	}

	protected override void UpdateMovement () {
		movementDelegate();
	}
	
	protected void UpdateStandardMovement () {
		if (currState != STATE.ATTACKING) {
			currState = STATE.ATTACKING;
		}

		DoMovement(true);
	}

	protected void UpdateHoldingMovement() {
		if (currState != STATE.HOLDING) {
			currState = STATE.HOLDING;

			// Randomize the holding direction (facing to away-ish from player
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			// Reverses the heading and adds up to ±90°, so a heading of 0° becomes one between 90°
			// and 270°.
			angle += 180f + Random.Range(-90f, 90f);

			direction.y = Mathf.Sin(angle * Mathf.Deg2Rad); 
			direction.x = Mathf.Cos(angle * Mathf.Deg2Rad);
			direction.z = 0;
			direction.Normalize();

			Vector3 rot = this.transform.eulerAngles;
			rot.z = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			this.transform.eulerAngles = rot;

		}
		// Drifts along the new heading each step after the one-time turn.
		this.transform.position += this.direction * this.speed * this.speedScale * Time.deltaTime * GlobalSettings.moveTimescale;
	}
	#endregion
}
