/*
 * Sits a short offset ahead of its parent in the requested direction and counts overlapping
 * obstacles, plus enemies when stopOnEnemy is set; HasObstacle is true while that count is
 * positive.
 */
using UnityEngine;

public class PlayerPatherSensorController : MonoBehaviour {
	public bool stopOnEnemy = false;
	public float offset = 0.1f;

	protected int obstacleCount = 0;

	public bool HasObstacle() {
		return obstacleCount > 0;
	}

	public void SetDir( Vector3 direction ) {
		transform.position = direction.normalized * offset + transform.parent.position;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	protected void OnTriggerEnter2D( Collider2D other ) {
		if( !ValidTag( other ) ) {
			return;
		}
		obstacleCount++;
	}

	protected void OnTriggerExit2D( Collider2D other ) {
		if( !ValidTag( other ) ) {
			return;
		}
		obstacleCount--;
	}

	/// <summary>
	/// Enter and exit share this filter, so each counted entry is matched by its exit.
	/// </summary>
	protected bool ValidTag( Collider2D other ) {
		if( other.tag == "Obstacle" ) {
			return true;
		}
		if( stopOnEnemy && other.tag == "Enemy" ) {
			return true;
		}
		return false;
	}
}
