/*
 * Moves this object from the player's position through the given enemies in order, pausing
 * lingerTime at each one. Its speed is sized so the whole trip fits the given time, and it
 * deactivates itself after the last target.
 */
using UnityEngine;

public class PlayerEnemyToucher : MonoBehaviour {
	public float minSpeed = 5;
	public float lingerTime = 0.1f;

	protected EnemyController[] targets = null;
	protected int currIdx = -1;
	protected float speed = 0;
	protected float timer = 0;

	protected GlobalSettings.DelegateVoid updateDelegate = null;

	public void DoTouch( EnemyController[] targets, float time ) {
		if( targets == null || targets.Length == 0 ) {
			return;
		}
		gameObject.SetActive( true );
		currIdx = 0;
		this.targets = targets;
		transform.position = PlayerController.GetPlayerPos();

		int numTargets = targets.Length;
		float totalDist = 0;
		Vector3 enemyPos;
		Vector3 lastPos = transform.position;
		foreach( EnemyController e in targets ) {
			enemyPos = e.transform.position;
			enemyPos.z = transform.position.z;
			totalDist += Vector3.Distance( enemyPos, lastPos );
			lastPos = enemyPos;
		}
		// Speed is path length over the time left after the pauses, but never below minSpeed; for
		// example, 3 targets, 0.1 s linger, 1.3 s total and 10 units of path give 10 units/s.
		float timeSansLinger = time - ( numTargets * lingerTime );
		if( timeSansLinger <= 0 ) {
			timeSansLinger = 0.1f;
		}
		speed = Mathf.Max( minSpeed, totalDist / timeSansLinger );
		currIdx = 0;
		updateDelegate = UpdateMovement;
		timer = 0;
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if( updateDelegate != null ) {
			updateDelegate();
		}
	}

	protected void UpdateMovement() {
		if( targets == null ) {
			return;
		}
		if( timer <= 0 ) {
			if( currIdx >= targets.Length || currIdx < 0 ) {
				updateDelegate = null;
				gameObject.SetActive( false );
				return;
			}
			// timer may overshoot below zero on the frame the pause ends; that surplus is added to
			// this frame's step, so the pause does not cost movement time.
			float carry = Mathf.Abs( timer );
			timer = 0;
			transform.position = Vector3.MoveTowards( transform.position,
					targets[currIdx].transform.position,
					speed * ( Time.deltaTime + carry ) );
			if( Vector3.Distance(
						transform.position,
						targets[currIdx].transform.position ) < 0.05f ) {
				transform.position = targets[currIdx].transform.position;
				timer = lingerTime;
				currIdx++;
			}
		} else {
			// timer > 0
			timer -= Time.deltaTime;
		}
	}
}
