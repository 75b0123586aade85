/*
 * Shows a fraction as the bar child's X scale, clamped to 0..1, so 1.4 draws full.
 */
using UnityEngine;

public class Lifebar : MonoBehaviour
{
	public GameObject bar;

	public virtual void SetFrac(float val)
	{
		val = Mathf.Max(0f, Mathf.Min(1f, val));
		Vector3 localScale = this.bar.transform.localScale;
		localScale.x = val;
		this.bar.transform.localScale = localScale;
	}
}
