/*
 * Damages a boat that sits inside its trigger and takes score from it, and it also eats pickups
 * that touch it. A Ship contact stores the boat and hits it unless the cooldown is running or the
 * boat is invulnerable. Update counts the dmgTimer cooldown down and retries, so a boat that stays
 * is hit every dmgTimer seconds.
 */
using UnityEngine;

public class GreedyMonster : MonoBehaviour {
	public int stealScore;
	public GameObject chompFX;
	public float dmgTimer = 0.5f;
	public int collDmg = -1;

	protected PlayerBoatMovement pbm;
	protected int enterCounter;
	protected float timer;
	protected bool enabledCol = true;

	void Update()
	{
		timer -= Time.deltaTime;
		if (timer <= 0)
		{
			timer = 0.0f;
			if (pbm != null)
			{
				TryPingBoat();
			}
		}
	}

	protected void TryPingBoat()
	{
		if (!enabledCol)
		{
			return;
		}
		if (GetComponent<Collider2D>() != null && !GetComponent<Collider2D>().enabled)
		{
			return;
		}
		if (timer > 0.0f)
		{
			return;
		}
		if (pbm == null || pbm.IsInvul())
		{
			return;
		}
		// A collDmg of zero or less falls back to −1, and each hit also removes stealScore through
		// WinConController.
		if (collDmg > 0)
		{
			pbm.PingObstacle(collDmg);
		}
		else
		{
			pbm.PingObstacle(-1);
		}
		WinConController.PingScore(-stealScore, false, false);
		timer = dmgTimer;
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Ship")
		{
			PlayerBoatMovement pbm = other.GetComponent<PlayerBoatMovement>();
			if (pbm != null)
			{
				this.pbm = pbm;
				TryPingBoat();
			}
			enterCounter++;
		}
		if (other.tag == "Pickup")
		{
			if (chompFX != null)
			{
				GameObject.Instantiate(chompFX, other.transform.position, chompFX.transform.rotation);
			}
			Destroy(other.gameObject);
		}

	}

	protected void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag != "Ship")
		{
			return;
		}
		enterCounter--;
		// enterCounter counts overlapping Ship colliders, so the boat is dropped only when the
		// last one leaves.
		if (enterCounter <= 0)
		{
			enterCounter = 0;
			pbm = null;
		}
	}
}
