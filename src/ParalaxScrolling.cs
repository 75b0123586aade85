/*
 * Offsets this object along x and y according to a scroll position passed in by another component,
 * easing in as the position moves away from zero. At startup it is placed as if scrolled fully to
 * the positive end.
 */
using UnityEngine;

public class ParalaxScrolling : MonoBehaviour
{
	public float yScrollMagnitude = 0f;
    public float xRangeOneWay = 7.2f; //+/-
    public float xScrollMagnitude = 20f; 

    protected float oriY = 0f;

	public void UpdateParalaxScrolling(float currPos)
    {
        float blend;

        //left = 0f, right = 1f
        if (Mathf.Abs(currPos) > xRangeOneWay)
        {
            blend = 1f;
        }
        else
        {
            // blend is |cos((p/range × 0.5 + 0.5)π)|: it is 0 at p = 0 and 1 at p = ±xRangeOneWay.
            blend = Mathf.Cos((currPos / xRangeOneWay * 0.5f + 0.5f) * Mathf.PI);
        }

        blend = Mathf.Abs(blend);

        Vector3 scrollPos = transform.localPosition;

        if (currPos > 0f)
        {
            // The sign of currPos picks the side, so the offset runs from -xScrollMagnitude to
            // +xScrollMagnitude.
            scrollPos.x = xScrollMagnitude * blend;
        }
        else
        {
            scrollPos.x = -xScrollMagnitude * blend;
        }

        scrollPos.y = oriY + yScrollMagnitude * blend;

        transform.localPosition = scrollPos;        
    }

	// Use this for initialization
	void Start () {
        oriY = this.transform.localPosition.y;

        UpdateParalaxScrolling(xRangeOneWay);
	}	
}
