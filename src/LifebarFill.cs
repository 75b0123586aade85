/*
 * Maps the clamped fraction into an Image fill between minFill and maxFill instead of scaling; 0.5
 * gives 0.107 + 0.5 × 0.793 ≈ 0.504.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifebarFill : Lifebar
{
	public Image image;

	public float minFill = 0.107f;

	public float maxFill = 0.9f;

	protected float range;

	protected float currFrac;

	public override void SetFrac(float val)
	{
		this.currFrac = Mathf.Max(0f, Mathf.Min(1f, val));
		this.currFrac = this.minFill + this.currFrac * this.range;
		if (this.image != null)
		{
			this.image.fillAmount = this.currFrac;
		}
	}

	private void Start()
	{
		this.range = this.maxFill - this.minFill;
	}
}
