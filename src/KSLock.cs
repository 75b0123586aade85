/*
 * Holds a lock that changes state once. UnlockMe runs DoUnlock at most once, turning off this
 * object's own colliders, activating the opened objects and hiding the closed ones. If Update
 * finds the first collider disabled while still locked, it instead re-enables every collider on
 * this object and its children and marks the lock done without swapping objects.
 */
using UnityEngine;

public class KSLock : MonoBehaviour
{


    public GameObject[] closed;
    public GameObject[] opened;
    protected bool unlocked;
    protected Collider2D refCol;
    public void UnlockMe()
    {
        // The unlocked flag turns repeated calls into no-ops and also stops the Update fallback.
        if (unlocked) return;
        unlocked = true;
        DoUnlock();
    }    
    // Use this for initialization
    void Start () {
        refCol = GetComponent<Collider2D>();
    }

    /// <summary>
    /// just in case they missed myself
    /// </summary>
    void Update()
    {
        if (refCol.enabled == false && !unlocked)
        {
            DoNoUnlock();
        }
    }

    protected virtual void DoNoUnlock()
    {
        unlocked = true;
        Collider2D[] cols = GetComponents<Collider2D>();
        foreach (Collider2D c in cols)
        {
            c.enabled = true;
        }
        cols = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D c in cols)
        {
            c.enabled = true;
        }
    }
    
    protected virtual void DoUnlock()
    {
        Collider2D[] cols = GetComponents<Collider2D>();
        foreach (Collider2D c in cols)
        {
            c.enabled = false;
        }

        if (opened != null)
        {
            foreach (GameObject o in opened)
            {
                o.SetActive(true);
            }
        }

        if (closed != null)
        {
            foreach (GameObject o in closed)
            {
                o.SetActive(false);
            }
        }
    }
}
