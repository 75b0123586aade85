/*
 * Swaps the base panel's sliding for alpha fades. ScrollIn snaps to scrollTo and fades every
 * collected SpriteRenderer, Image and Text from 0 up to its recorded alpha. ScrollOut fades them
 * to 0, then snaps to scrollFrom and deactivates disableOnOut. Both fades advance the shared
 * currFrac from 0 to 1 at fracRate per unscaled second.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScrollPanelFader : ScrollPanelBase
{
	public float fadeTime = 0.5f;

	protected List<SpriteRenderer> srList;

	protected List<Image> imgList;

	protected List<Text> txtList;

	/// <summary>
	/// Each component's alpha as it stood when Start ran, used as the fully visible value.
	/// </summary>
	protected Dictionary<Component, float> startAlphas;

	protected float currFrac;

	protected float fracRate = 0.1f;

	public override void ScrollIn()
	{
		this.SetDisableOnOutTo(true);
		this.interactable = false;
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateFadeIn);
		this.currPos = base.transform.localPosition;
		this.currFrac = 0f;
		if (this.fadeTime > 0f)
		{
			// A fadeTime of 0.5 gives a rate of 2 per second; a zero or negative fadeTime falls
			// back to 0.1, which makes a ten-second fade.
			this.fracRate = 1f / this.fadeTime;
		}
		else
		{
			this.fracRate = 0.1f;
		}
		// Alphas are not cleared here; the first UpdateFadeIn frame sets them near 0.
		Vector3 localPosition = base.transform.localPosition;
		localPosition.x = this.scrollTo;
		base.transform.localPosition = localPosition;
	}

	public override void ScrollOut()
	{
		this.interactable = false;
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateFadeOut);
		this.currPos = base.transform.localPosition;
		this.currFrac = 0f;
		if (this.fadeTime > 0f)
		{
			this.fracRate = 1f / this.fadeTime;
		}
		else
		{
			this.fracRate = 0.1f;
		}
	}

	public override void ScrollOff()
	{
		// ScrollOff fades out like ScrollOut and ends at scrollFrom, not at scrollOff.
		this.ScrollOut();
	}

	private void Start()
	{
		this.InitLists(base.gameObject);
		this.InitStuff();
	}

	protected void UpdateFadeIn()
	{
		// Each frame's step is capped at 0.1 s, so a long hitch advances at most 0.1 × fracRate,
		// which is a fifth of a 0.5 s fade.
		this.currFrac += Mathf.Min(0.1f, Time.unscaledDeltaTime) * this.fracRate;
		// currFrac is clamped before the alphas are applied, so the final frame lands exactly on
		// the end values.
		if (this.currFrac >= 1f)
		{
			this.updateDelegate = null;
			this.currFrac = 1f;
			this.interactable = true;
		}
		if (this.srList != null)
		{
			foreach (SpriteRenderer spriteRenderer in this.srList)
			{
				float startAlpha = this.startAlphas[spriteRenderer];
				Color color = spriteRenderer.color;
				color.a = Mathf.Lerp(0f, startAlpha, this.currFrac);
				spriteRenderer.color = color;
			}
		}
		if (this.imgList != null)
		{
			foreach (Image image in this.imgList)
			{
				float startAlpha = this.startAlphas[image];
				Color color = image.color;
				color.a = Mathf.Lerp(0f, startAlpha, this.currFrac);
				image.color = color;
			}
		}
		if (this.txtList != null)
		{
			foreach (Text text in this.txtList)
			{
				float startAlpha = this.startAlphas[text];
				Color color = text.color;
				color.a = Mathf.Lerp(0f, startAlpha, this.currFrac);
				text.color = color;
			}
		}
	}

	protected void UpdateFadeOut()
	{
		this.currFrac += Mathf.Min(0.1f, Time.unscaledDeltaTime) * this.fracRate;
		if (this.currFrac >= 1f)
		{
			this.updateDelegate = null;
			this.currFrac = 1f;
			this.interactable = false;
			// The panel is moved back and deactivated only once currFrac reaches 1.
			Vector3 localPosition = base.transform.localPosition;
			localPosition.x = this.scrollFrom;
			base.transform.localPosition = localPosition;
			this.SetDisableOnOutTo(false);
		}
		if (this.srList != null)
		{
			foreach (SpriteRenderer spriteRenderer in this.srList)
			{
				float startAlpha = this.startAlphas[spriteRenderer];
				Color color = spriteRenderer.color;
				color.a = Mathf.Lerp(startAlpha, 0f, this.currFrac);
				spriteRenderer.color = color;
			}
		}
		if (this.imgList != null)
		{
			foreach (Image image in this.imgList)
			{
				float startAlpha = this.startAlphas[image];
				Color color = image.color;
				color.a = Mathf.Lerp(startAlpha, 0f, this.currFrac);
				image.color = color;
			}
		}
		if (this.txtList != null)
		{
			foreach (Text text in this.txtList)
			{
				float startAlpha = this.startAlphas[text];
				Color color = text.color;
				color.a = Mathf.Lerp(startAlpha, 0f, this.currFrac);
				text.color = color;
			}
		}
	}

	protected void InitLists(GameObject go)
	{
		// A GameObject with no children collects nothing, so a childless panel keeps null lists
		// and fades nothing.
		if (go.transform.childCount == 0)
		{
			return;
		}
		// GetComponentsInChildren includes go itself and inactive descendants, and the recursion
		// below visits every child again, so components are found more than once.
		SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < spriteRenderers.Length; i++)
		{
			SpriteRenderer spriteRenderer = spriteRenderers[i];
			if (this.srList == null)
			{
				this.srList = new List<SpriteRenderer>();
			}
			// Skipping components already in the list keeps startAlphas.Add from throwing on a
			// duplicate key.
			if (this.srList.Contains(spriteRenderer))
			{
				continue;
			}
			this.srList.Add(spriteRenderer);
			if (this.startAlphas == null)
			{
				this.startAlphas = new Dictionary<Component, float>();
			}
			this.startAlphas.Add(spriteRenderer, spriteRenderer.color.a);
		}
		Text[] texts = go.GetComponentsInChildren<Text>(true);
		for (int j = 0; j < texts.Length; j++)
		{
			Text text = texts[j];
			if (this.txtList == null)
			{
				this.txtList = new List<Text>();
			}
			if (this.txtList.Contains(text))
			{
				continue;
			}
			this.txtList.Add(text);
			if (this.startAlphas == null)
			{
				this.startAlphas = new Dictionary<Component, float>();
			}
			this.startAlphas.Add(text, text.color.a);
		}
		Image[] images = go.GetComponentsInChildren<Image>(true);
		for (int k = 0; k < images.Length; k++)
		{
			Image image = images[k];
			if (this.imgList == null)
			{
				this.imgList = new List<Image>();
			}
			if (this.imgList.Contains(image))
			{
				continue;
			}
			this.imgList.Add(image);
			if (this.startAlphas == null)
			{
				this.startAlphas = new Dictionary<Component, float>();
			}
			this.startAlphas.Add(image, image.color.a);
		}
		int childCount = go.transform.childCount;
		for (int l = 0; l < childCount; l++)
		{
			this.InitLists(go.transform.GetChild(l).gameObject);
		}
	}
}
