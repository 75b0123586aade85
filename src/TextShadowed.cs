/*
 * A UI Text that copies every string it is given into the first other Text found in its children,
 * picked in Awake, so both always show the same text.
 */
using UnityEngine;

public class TextShadowed : UnityEngine.UI.Text
{
	public UnityEngine.UI.Text foreText;

	protected string currText;

	public override string text
	{
		get{return base.text;}
		set
		{
			currText = value;

			if(foreText != null)
				foreText.text = currText;

			base.text = value;
		}
	}

	void Awake()
	{
		currText = text;
		foreText = null;
		foreach(UnityEngine.UI.Text childText in GetComponentsInChildren<UnityEngine.UI.Text>())
		{
			if(childText != this)
			{
				foreText = childText;
				break;
			}
		}

		if(foreText != null)
			foreText.text = currText;

		base.Awake();
	}
}
