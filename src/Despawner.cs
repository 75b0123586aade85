/*
 * Registers every Despawner in a static list so DespawnAll can retire them all together. A despawn
 * disables the colliders on this object and its children and can attach a pooled effect.
 * FixedUpdate then drifts the object along its direction and destroys it when despawnTime runs
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class Despawner : MonoBehaviour {
	public static List< Despawner > despawnerList;

	public GameObject despawnPrefab;
	public Vector3 direction;
	public float despawnTime = 3.0f;
	protected bool despawnMe = false;

	/// <summary>
	/// A negative inTime keeps each despawner's own despawnTime; for example, DespawnAll(0)
	/// destroys all of them on their next FixedUpdate.
	/// </summary>
	public static void DespawnAll( float inTime = -1 ) {
		if( despawnerList == null || despawnerList.Count == 0 ) {
			return;
		}
		foreach( Despawner d in despawnerList ) {
			if( d != null ) {
				d.DespawnMe();
				if( inTime >= 0 ) {
					d.despawnTime = inTime;
				}
			}
		}
	}

	public void DespawnMe() {
		// This guard makes repeated calls harmless, so the effect spawns only once.
		if( despawnMe ) {
			return;
		}
		despawnMe = true;
		if( despawnPrefab != null ) {	// bad class, do timer countdown so the particle system can happen
			GameObject spawn = ObjectPooling.S_GetObjFromPool( despawnPrefab );
			spawn.transform.position = transform.position;
			spawn.transform.parent = transform;
		}

		Collider2D[] cols;
		cols = GetComponents< Collider2D >();
		foreach( Collider2D col in cols ) {
			col.enabled = false;
		}
		cols = GetComponentsInChildren< Collider2D >();
		foreach( Collider2D col in cols ) {
			col.enabled = false;
		}
	}

	void OnDestroy() {
		if( despawnerList.Contains( this ) ) {
			despawnerList.Remove( this );
		}
	}

	// Use this for initialization
	void Awake () {
		if( despawnerList == null ) {
			despawnerList = new List< Despawner >();
		}
		despawnerList.Add( this );

		// Normalizing makes the drift 7 units per second in local space, whatever magnitude the
		// inspector gave.
		if( direction.magnitude > 0 ) {
			direction.Normalize();
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if( !despawnMe ) {
			return;
		}
		if( direction.magnitude != 0 ) {
			transform.Translate( direction * 7 * Time.deltaTime, Space.Self );
		}
		despawnTime -= Time.deltaTime;
		if( despawnTime <= 0 ) {
			Destroy( gameObject );
		}
	}
}
