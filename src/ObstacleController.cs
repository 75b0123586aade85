/*
 * Registers each obstacle in a static list and damages the player's boat while it is inside the
 * trigger. Entering stores the boat and pings it at once, and Update pings it every frame while it
 * is stored. When PingObstacle returns true, every child collider is disabled so the obstacle
 * stops hitting. The aboveWater and underWater flags skip the boat when it is in the wrong medium.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleController : MonoBehaviour {
    
    /// <summary>
    /// Added to in Awake and removed from in OnDestroy.
    /// </summary>
    public static List<ObstacleController> obstacleList;

    public bool aboveWater = true;
    public bool underWater = true;
    public int crashDmg = -1;

    public bool canSwap = false;

    protected PlayerBoatMovement pbm = null;
    /// <summary>
    /// Counts Ship colliders inside; the stored boat is cleared only when the last one leaves.
    /// </summary>
    protected int enterCounter = 0;
    protected Collider2D col2d;

    protected bool enabledCol = true;

    public static ObstacleController[] GetList()
    {
        // Returns an empty array before any obstacle has woken.
        if (obstacleList == null)
            return new ObstacleController[0];

        return obstacleList.ToArray();
    }

    public virtual void OnToggleUnderwater(bool underwaterMode)
    {

    }

    void OnDestroy()
    {
        if (obstacleList == null)
            return;

        if (obstacleList.Contains(this))
            obstacleList.Remove(this);
    }

    void Awake()
    {
        if (obstacleList == null)
            obstacleList = new List<ObstacleController>();

        obstacleList.Add(this);
        col2d = GetComponent<Collider2D>();
    }

    void Update()
    {
        if (pbm != null)
            TryPingBoat();
    }

    protected void TryPingBoat()
    {
        if (!enabledCol)
            return;

        if (col2d != null && !col2d.enabled)
            return;

        if (!aboveWater && !pbm.IsUnderwater())
            return;

        if (!underWater && pbm.IsUnderwater())
            return;

        if (pbm != null && pbm.PingObstacle(crashDmg))
            SetColliders(false);
    }

    protected void SetColliders(bool val)
    {
        var col2ds = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D c2d in col2ds)
        {
            c2d.enabled = val;
        }
        enabledCol = val;
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag != "Ship")
            return;

        PlayerBoatMovement tempPbm = other.GetComponent<PlayerBoatMovement>();
        if (tempPbm != null)
        {
            pbm = tempPbm;

            TryPingBoat();
        }

        // Counted even when the collider has no PlayerBoatMovement, which keeps exits balanced.
        enterCounter++;
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag != "Ship")
            return;

        enterCounter--;
        if (enterCounter <= 0)
        {
            // Clamped so extra exits cannot drive the count negative.
            enterCounter = 0;
            pbm = null;
        }
    }
}
