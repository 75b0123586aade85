/*
 * Slides a panel along local X between scrollFrom (out), scrollTo (in) and scrollOff, easing each
 * frame through updateDelegate on unscaled time, so it still moves at timescale zero. Scrolling in
 * re-enables the disableOnOut objects first and makes the panel interactable on arrival. Scrolling
 * out deactivates them on arrival, while ScrollOff only moves the panel.
 */
using UnityEngine;

public class ScrollPanelBase : MonoBehaviour
{
	public float scrollFrom = -1440f;

	public float scrollTo;

	public float scrollOff = 200f;

	public float lerpSpeed = 5f;

	public float minSpeed = 0.1f;

	public bool startNotIn = true;

	public bool dontDisableOnStart;

	public GameObject[] disableOnOut;

	protected Vector3 currPos;

	protected GlobalSettings.DelegateVoid updateDelegate;

	protected bool interactable;

	public virtual bool CheckBackBtn()
	{
		return false;
	}

	public virtual void ScrollIn()
	{
		// Enabling comes first because the default disableOnOut is the panel itself, and an
		// inactive panel gets no Update calls to run the scroll.
		this.SetDisableOnOutTo(true);
		this.interactable = false;
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollIn);
		this.currPos = base.transform.localPosition;
	}

	public virtual void ScrollOut()
	{
		this.interactable = false;
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollOut);
		this.currPos = base.transform.localPosition;
	}

	public virtual void ScrollOff()
	{
		this.interactable = false;
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollOff);
		this.currPos = base.transform.localPosition;
	}

	/// <summary>
	/// Snaps straight to scrollFrom without changing updateDelegate or the active state of
	/// disableOnOut.
	/// </summary>
	public void PutOut()
	{
		this.interactable = false;
		this.currPos = base.transform.localPosition;
		this.currPos.x = this.scrollFrom;
		base.transform.localPosition = this.currPos;
	}

	private void Awake()
	{
		// Panels that start out are moved to scrollFrom in Awake, before the first frame.
		this.currPos = base.transform.localPosition;
		if (this.startNotIn)
		{
			this.currPos.x = this.scrollFrom;
			base.transform.localPosition = this.currPos;
		}
	}

	private void Start()
	{
		this.InitStuff();
	}

	private void Update()
	{
		if (this.updateDelegate != null)
		{
			this.updateDelegate();
		}
	}

	protected void InitStuff()
	{
		// With nothing listed, the panel's own GameObject is what gets toggled.
		if (this.disableOnOut == null || this.disableOnOut.Length == 0)
		{
			this.disableOnOut = new GameObject[]
			{
				base.gameObject
			};
		}
		if (this.startNotIn && !this.dontDisableOnStart)
		{
			this.SetDisableOnOutTo(false);
		}
	}

	protected void UpdateScrollIn()
	{
		// Each frame covers lerpSpeed × dt of the remaining distance: from -1440 at 60 fps with
		// speed 5, that is 1/12, or 120 units. Once a step would fall under minSpeed, the panel
		// moves a flat minSpeed instead, so it reaches the target exactly and Approximately can
		// end the scroll.
		float nextX = Mathf.Lerp(this.currPos.x, this.scrollTo, this.lerpSpeed * Time.unscaledDeltaTime);
		if (Mathf.Abs(nextX - this.currPos.x) < this.minSpeed)
		{
			nextX = Mathf.MoveTowards(this.currPos.x, this.scrollTo, this.minSpeed);
		}
		this.currPos.x = nextX;
		base.transform.localPosition = this.currPos;
		if (Mathf.Approximately(nextX, this.scrollTo))
		{
			this.updateDelegate = null;
			this.interactable = true;
		}
	}

	protected void UpdateScrollOut()
	{
		float nextX = Mathf.Lerp(this.currPos.x, this.scrollFrom, this.lerpSpeed * Time.unscaledDeltaTime);
		if (Mathf.Abs(nextX - this.currPos.x) < this.minSpeed)
		{
			nextX = Mathf.MoveTowards(this.currPos.x, this.scrollFrom, this.minSpeed);
		}
		this.currPos.x = nextX;
		base.transform.localPosition = this.currPos;
		if (Mathf.Approximately(nextX, this.scrollFrom))
		{
			this.updateDelegate = null;
			this.SetDisableOnOutTo(false);
		}
	}

	protected void UpdateScrollOff()
	{
		float nextX = Mathf.Lerp(this.currPos.x, this.scrollOff, this.lerpSpeed * Time.unscaledDeltaTime);
		if (Mathf.Abs(nextX - this.currPos.x) < this.minSpeed)
		{
			nextX = Mathf.MoveTowards(this.currPos.x, this.scrollOff, this.minSpeed);
		}
		this.currPos.x = nextX;
		base.transform.localPosition = this.currPos;
		if (Mathf.Approximately(nextX, this.scrollOff))
		{
			this.updateDelegate = null;
		}
	}

	protected void SetDisableOnOutTo(bool val)
	{
		if (this.disableOnOut == null)
		{
			return;
		}
		for (int i = 0; i < this.disableOnOut.Length; i++)
		{
			GameObject target = this.disableOnOut[i];
			// SetActive is only called when the state actually changes.
			if (target.activeSelf != val)
			{
				target.SetActive(val);
			}
		}
	}
}
