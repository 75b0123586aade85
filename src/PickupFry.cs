using UnityEngine;

public class PickupFry : SimplePickup {

    public float appearChance;

    public static bool hasPickedUp = false;

    void Awake()
    {
        // appearChance is set on the prefab; at 0 almost every instance is destroyed.
        if (Random.Range(0f, 1f) > appearChance)
            Destroy(gameObject);
        else
        {
            // The list is created lazily because Awake can run before anything else has set it up.
            if (pickupList == null)
                pickupList = new System.Collections.Generic.List<SimplePickup>();

            pickupList.Add(this);
        }
    }

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    protected override void DoPickup(PlayerBoatMovement pbm)
    {
        if (pbm == null)
            return;

        // A static flag shared by every fry, which this class never clears.
        hasPickedUp = true;
        isPickedUp = true;

        if (points != 0)
            pbm.PingPoints(points, 0f, false);
        if (addMultiplier != 0f)
            pbm.PingMultiplier(addMultiplier);

        if (smallSymbolPrefab != null)
            ExhaleScoreScreen.AddSymbolPrefab(smallSymbolPrefab);

        if (pickupDelegate != null)
            pickupDelegate();
        // The object is destroyed only after the delegate has run.
        Destroy(gameObject);
    }
}
