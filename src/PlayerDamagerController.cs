/*
 * Keeps a list of enemies overlapping the hitbox and, while active, damages each one every frame
 * by that frame's deltaTime, so total damage equals the seconds spent in the box. Enemies are
 * frozen (speed scale 0) on entry and released on exit. Registered callbacks receive each damaged
 * enemy and the frame time, and enemies reported dead are dropped from the list after the pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDamagerController : MonoBehaviour {
	public delegate void DamageEnemyCallback( EnemyController ec, float time );

	protected bool isActive;
	protected BoxCollider2D col;
	protected List<EnemyController> enemyList;
	protected List<EnemyController> cullList;
	protected DamageEnemyCallback dmgEnemyCallback;

	public bool HasEnemyInHitbox() {
		return enemyList.Count > 0;
	}

	/// <summary>
	/// Callbacks are chained, so adding the same delegate twice calls it twice.
	/// </summary>
	public void AddDamageEnemyCallback( DamageEnemyCallback del ) {
		if( dmgEnemyCallback == null ) {
			dmgEnemyCallback = del;
		} else {
			dmgEnemyCallback += del;
		}
	}

	public void ClearList() {
		enemyList.Clear();
	}

	public void SetActive( bool val = true ) {
		isActive = val;
	}

	public void SetActiveTrue() {
		SetActive( true );
	}

	public void SetActiveFalse() {
		SetActive( false );
	}

	// Use this for initialization
	void Awake () {
		col = GetComponent< BoxCollider2D >();
		enemyList = new List< EnemyController >();
		cullList = new List< EnemyController >();
	}
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		if( isActive ) {
			float damage = Time.deltaTime;
			foreach( EnemyController ec in enemyList ) {
				if( ec != null ) {
					if( !EnemyController.s_quickLaserMode ) {
						ec.Damage( damage );
					} else {
						ec.DelayedDamage( damage );
					}
					if( dmgEnemyCallback != null ) {
						dmgEnemyCallback( ec, Time.deltaTime );
					}
					if( ec.GetIsDead() ) {
						cullList.Add( ec );
					}
				}
			}
			// Culling runs after the loop because removing from enemyList inside its foreach would
			// throw.
			foreach( EnemyController ec in cullList ) {
				if( enemyList.Contains( ec ) ) {
					enemyList.Remove( ec );
				}
			}
		}
	}

	protected void OnTriggerEnter2D( Collider2D other ) {
		// Entry is ignored while inactive, so an enemy already inside when the box becomes active
		// is only picked up if it re-enters.
		if( !isActive || other.tag != "Enemy") {
			return;
		}
		// uses tag as its filter
		// multiple collision can happen over upgrades
		EnemyController[] enemies = other.GetComponents< EnemyController >();
		if( enemies == null || enemies.Length == 0 ) {
			Debug.Log( "EnemyController is NULL" );
			return;
		}
		// Every EnemyController on the collider is frozen and added once; Contains prevents
		// duplicates when several trigger entries fire.
		foreach( EnemyController e in enemies ) {
			e.SetSpeedScale( 0 );
			if( !enemyList.Contains( e ) ) {
				enemyList.Add( e );
			}
		}

		if( GlobalSettings.vibrate != 0 ) {
			Handheld.Vibrate();
		}
	}

	protected void OnTriggerExit2D( Collider2D other ) {
		if( other.tag != "Enemy") {
			return;
		}
		EnemyController[] enemies = other.GetComponents< EnemyController >();
		if( enemies == null || enemies.Length == 0 ) {
			Debug.Log( "EnemyController is NULL" );
			return;
		}
		foreach( EnemyController e in enemies ) {
			// Speed is restored on any exit, also while inactive, so no enemy stays frozen.
			e.SetSpeedScale( 1 );
			if( enemyList.Contains( e ) ) {
				enemyList.Remove( e );
			}
		}
	}
}
