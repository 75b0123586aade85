/*
 * Picks a random spawn position on a horizontal disc around this object, using the capsule
 * collider's radius, or 0.1 when no collider is set.
 */
using UnityEngine;

public class SpawnArea : MonoBehaviour {
    public CapsuleCollider area;
    public Waypoint nextWp;

    private float radius = 0.1f;
    
    public Vector3 GetRandomPoint()
    {
        Vector2 discPoint;
        if(area == null)
        {
            discPoint = UnityEngine.Random.insideUnitCircle * radius;
        }
        else
        {
            discPoint = UnityEngine.Random.insideUnitCircle * area.radius;
        }
        // The disc lies in X-Z, one unit above the object; only the collider's radius is used, not
        // its center or height.
        return new Vector3(discPoint.x, 1f, discPoint.y) + transform.position;
    }
}
