/*
 * Keeps this object at a fixed offset from a target every frame, and destroys this object once the
 * target is gone.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	public GameObject target;
	public Vector3 offset;
	
	protected bool destroyMe=false;	
	
	public void InitTarget(GameObject targ, bool doOffset = false)
	{
	    target = targ;

	    // Captures the current gap, so following starts without a jump.
	    if (doOffset)
	        offset = transform.position - targ.transform.position;
	}
	
	public void SetOffset(Vector3 off) { offset = off; }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	    if (target == null)
	    {
	        // The flag keeps later frames from calling Destroy again.
	        if (!destroyMe)	KillMe();

	        return;
	    }

        transform.position = target.transform.position + offset;
	}

    protected void KillMe()
    {
        destroyMe = true;
        Destroy(gameObject);
    }
}
