using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts a Text component from its current number to a target over a set time.
/// </summary>
public class NumberRunner : MonoBehaviour
{
	protected Text uiText;

	protected int currNum;

	protected int startnum;

	protected int targetNum;

	protected float timer;

	protected float startTimer;

	public int GetCurrNum()
	{
		return this.currNum;
	}

	public void RunNum(int target, float time = 0.5f)
	{
		this.startnum = this.currNum;
		this.targetNum = target;
		this.timer = (this.startTimer = time);
		// A zero duration would divide by zero in UpdateRunNumber, so it runs over one short step
		// instead and the number reaches the target on the next frame.
		if (time == 0f)
		{
			this.timer = (this.startTimer = 0.001f);
		}
	}

	public void SetNum(int num)
	{
		this.startnum = (this.currNum = (this.targetNum = num));
		if (this.uiText != null)
		{
			this.uiText.text = string.Empty + num;
		}
		this.timer = 0f;
	}

	private void Awake()
	{
		this.uiText = base.GetComponent<Text>();
		this.SetNum(0);
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.UpdateRunNumber();
	}

	protected void UpdateRunNumber()
	{
		if (this.timer <= 0f)
		{
			return;
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.timer = 0f;
		}
		// CeilToInt rounds toward the target while counting up. For example, going from 0 to 10,
		// with 0.25 of the time gone, shows 3.
		this.currNum = this.startnum + Mathf.CeilToInt((this.targetNum - this.startnum) * (1f - this.timer / this.startTimer));
		this.uiText.text = string.Empty + this.currNum;
	}
}
