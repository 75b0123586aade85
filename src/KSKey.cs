/*
 * Holds a key pickup that reacts to contact. When a Ship touches it, its waypoint walker is
 * enabled and the resting sprite swaps for the flying one; on reaching a waypoint the walker stops
 * and the resting sprite returns. Touching the assigned lock's object unlocks it, spawns the
 * optional effect at the key's position, and destroys the key.
 */
using UnityEngine;

public class KSKey : MonoBehaviour
{
    public KSLock ksLock;
    public WaypointWalker ww;

    /// <summary>
    /// the normal shimmering 
    /// </summary>
    public GameObject sprite;

    /// <summary>
    /// the flippy wings one
    /// </summary>
    public GameObject flySprite;

    public FlashMe exclamation;

    public GameObject unlockFX;
    // Use this for initialization
    void Start ()
    {
        if (ww != null)
        {
            ww.AddReachWPDelegate(OnReachWp);
        }
    }

    /// <summary>
    /// Registered in Start; disabling the walker halts the key until a Ship touches it again.
    /// </summary>
    protected void OnReachWp()
    {
        ww.enabled = false;
        sprite.SetActive(true);
        if (flySprite != null) flySprite.SetActive(false);
    }
    protected void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ship" && ww != null) 
        {
            ww.enabled = true;
            sprite.SetActive(false);
            if (flySprite != null) flySprite.SetActive(true);
            if (exclamation != null)
            {
                exclamation.Flash(0.2f);
            }
        }
        // Compares objects directly, so only the lock assigned in ksLock triggers the unlock.
        if (other.gameObject == ksLock.gameObject)
        {
            ksLock.UnlockMe();
            if (unlockFX != null)
            {
                Instantiate(unlockFX, transform.position, unlockFX.transform.rotation);
            }
            Destroy(gameObject);
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}
