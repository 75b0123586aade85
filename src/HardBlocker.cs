/*
 * Pings a boat's movement component for as long as an object tagged Ship stays in solid contact,
 * and the empty trigger overrides switch off the inherited trigger handling. Collision entry
 * stores the boat and pings it. Update pings again every frame, and exit clears the boat once the
 * contact count reaches zero.
 */
using UnityEngine;

public class HardBlocker : ObstacleController
{
	protected override void OnTriggerEnter2D(Collider2D other)
	{
	}
	
	protected override void OnTriggerExit2D(Collider2D other)
	{
	}
	
	protected void OnCollisionEnter2D(Collision2D coll)
	{
		GameObject go = coll.gameObject;
		
        if (go.tag != "Ship") return;

        PlayerBoatMovement pbm = go.GetComponent<PlayerBoatMovement>();
        if (pbm != null)
        {
            this.pbm = pbm;
            TryPingBoat();
        }

        enterCounter++;		
    }

    protected void OnCollisionExit2D(Collision2D coll)
    {
        GameObject go = coll.gameObject;

        if (go.tag != "Ship") return;

        enterCounter--;
        // Clamping to zero keeps an extra exit from pushing the count below zero.
        if (enterCounter <= 0)
        {
            enterCounter = 0;
			pbm = null;
        }
    }

    public override void OnToggleUnderwater(bool underwaterMode)
    {
        if (underwaterMode)
        {
            SetColliders(underWater);
        }
        else
        {
            SetColliders(aboveWater);
        }
    }

    void Update()
    {
        if (pbm != null) TryPingBoat();
    }

    protected void TryPingBoat()
    {
        if (!enabledCol) return;
        if (col2d != null && !col2d.enabled) return;
        // A ping goes out only when the boat's current depth matches a layer this obstacle is set
        // to block.
        if (!aboveWater && !pbm.IsUnderwater()) return;
        if (!underWater && pbm.IsUnderwater()) return;
        if (pbm != null) pbm.PingHardBlocker();
    }
}
