/*
 * Eases the local scale toward a target each frame, with a minimum step so it reaches the target
 * exactly; callers set the target, or Start sets it when scaleAtStart is on.
 */
using UnityEngine;

public class LerpScaler : MonoBehaviour
{
    public bool scaleAtStart = false;
    public Vector3 scaleToOnStart = new Vector3();

    protected Vector3 targetScale;
    public float lerpSpeed=2.0f;
    public float minSpeed = 0.1f;

    public void LerpToScale(float scale)
    {
        targetScale = Vector3.one * scale;
        // Only x and y change; z keeps its current value.
        targetScale.z=transform.localScale.z;
    }

    public void LerpToScale(Vector3 target)
    {
        targetScale = target;
    }

    void Awake()
    {
        targetScale = transform.localScale;
    }

    // Use this for initialization
    void Start () {
        if (scaleAtStart)
            LerpToScale(scaleToOnStart);
    }
    
    // Update is called once per frame
    void Update () {
        
        UpdateScale();
    }

    protected void UpdateScale()
    {
        if (targetScale == transform.localScale) return;

        Vector3 newScale = Vector3.Lerp(transform.localScale, targetScale, lerpSpeed * Time.deltaTime * GlobalSettings.moveTimescale);

        float minRate = 0.1f * Time.deltaTime * GlobalSettings.moveTimescale;
		// Near the target the lerp step shrinks, so a fixed step of 0.1 per scaled second takes
		// over and lands exactly on the target.
		if (minRate > Vector3.Distance (newScale, transform.localScale)) {		
			newScale = Vector3.MoveTowards(transform.localScale, targetScale, minRate);
        }

        transform.localScale = newScale;
    }
}
