/*
 * A pickup that grants its points, multiplier and score symbol, adds lifeAdded health to the
 * collecting boat, then destroys itself.
 */
using UnityEngine;

public class PickupLife : SimplePickup {

    public int lifeAdded = 1;

	protected override void DoPickup(PlayerBoatMovement pbm)
    {
        if (pbm == null)
            return;

        isPickedUp = true;

        if (points != 0)
            pbm.PingPoints(points, 0f, false);
        if (addMultiplier != 0f)
            pbm.PingMultiplier(addMultiplier);

        if (smallSymbolPrefab != null)
            ExhaleScoreScreen.AddSymbolPrefab(smallSymbolPrefab);

        pbm.AddHealth(lifeAdded);
        if (pickupDelegate != null)
            pickupDelegate();
        Destroy(gameObject);
    }
}
