/*
 * Plays a timed score summary: the panel scrolls in, a bar fills by gem score, coins continue the
 * fill into a second bar, then the panel scrolls out. InitScoreScreen resets bars, text, coin bars
 * and positions, then installs UpdateScrollIn. Each handler does its entry setup once, when
 * currPhase differs, counts the shared timer down and swaps in the next handler at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class InterbreathScoreScreen : MonoBehaviour
{
	protected enum PHASES
	{
		READY,
		SCROLLIN,
		GEMSCORE,
		COINSCORE,
		SCROLLOUT
	}

	/// <summary>
	/// Awake sets this and OnDestroy clears it only if it is still this instance; S_InitScoreScreen
	/// does nothing while it is null.
	/// </summary>
	protected static InterbreathScoreScreen ibss;

	protected InterbreathScoreScreen.PHASES currPhase;

	public GameObject scrollGO;

	public GameObject bgGO;

	public GameObject bgMask;

	public GameObject XFill;

	public Lifebar bar1;

	public Lifebar bar2;

	public Transform bar1End;

	public Transform bar2End;

	public Text milesText;

	public AnimatorTriggerer[] perfectFeedbackText;

	public GameObject inkFX;

	public CoinBar coinBarBG;

	public CoinBar coinBar;

	public float bgMaskOffset = 5.105f;

	protected float bar1Frac;

	protected int gemScore;

	protected int coinScore;

	protected int maxCoinScore;

	protected float p1Time;

	protected float p2Time;

	protected float p3Time;

	protected float p4Time;

	protected float timer;

	protected float startTimer;

	protected int currMiles = 10;

	protected Vector3 bgPos;

	protected GlobalSettings.DelegateVoid updateDelegate;

	public static void S_InitScoreScreen(float totalTime, int gemScore, int coinScore, int maxScore)
	{
		if (ibss == null)
		{
			return;
		}
		ibss.InitScoreScreen(totalTime, gemScore, coinScore, maxScore);
	}

	public void InitScoreScreen(float totalTime, int gemScore, int coinScore, int maxScore)
	{
		// Coins and max are scaled by the same integer divisor, and gems stay unscaled; a max of
		// 25 gives divisor 2, so 25 and 17 become 12 and 8.
		if (maxScore > 10)
		{
			int divisor = maxScore / 10;
			maxScore /= divisor;
			coinScore /= divisor;
		}
		if (totalTime == 0f)
		{
			totalTime = 0.1f;
		}
		// Scroll-in and scroll-out take 15% each, and the gem and coin phases take 35% each.
		this.p1Time = (this.p4Time = totalTime * 0.15f);
		this.p2Time = (this.p3Time = totalTime * 0.35f);
		this.gemScore = gemScore;
		this.coinScore = coinScore;
		this.maxCoinScore = maxScore;
		this.currPhase = InterbreathScoreScreen.PHASES.READY;
		this.bar1.SetFrac(0f);
		this.bar2.SetFrac(0f);
		this.milesText.text = "+10 miles";
		base.gameObject.SetActive(true);
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollIn);
		this.XFill.SetActive(false);
		this.coinBar.ReInit(coinScore);
		// The background coin bar is built for maxScore - 1 and set full; both coin bars stay
		// hidden until the coin phase begins.
		this.coinBarBG.ReInit(maxScore - 1);
		this.coinBarBG.SetFrac(1f);
		this.coinBarBG.gameObject.SetActive(false);
		this.coinBar.gameObject.SetActive(false);
		// These positions match the scroll-in lerps at progress 0: the mask sits two offsets left
		// and the scroll one offset left.
		this.bgMask.transform.position = Vector3.left * 2f * this.bgMaskOffset;
		this.bgGO.transform.position = Vector3.zero;
		this.scrollGO.transform.position = Vector3.left * this.bgMaskOffset;
	}

	private void OnDestroy()
	{
		if (ibss == this)
		{
			ibss = null;
		}
	}

	private void Awake()
	{
		ibss = this;
		base.gameObject.SetActive(false);
		// The background's starting position is recorded once, and the scroll handlers write it
		// back every frame so it holds still while the mask and scroll move.
		this.bgPos = this.bgGO.transform.position;
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (this.updateDelegate != null)
		{
			this.updateDelegate();
		}
	}

	protected void UpdateScrollIn()
	{
		if (this.currPhase != InterbreathScoreScreen.PHASES.SCROLLIN)
		{
			this.currPhase = InterbreathScoreScreen.PHASES.SCROLLIN;
			this.startTimer = this.p1Time;
			this.timer += this.p1Time;
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateGemScore);
		}
		// Progress is 1 - timer/startTimer, capped at 1 once the timer passes zero; halfway, with
		// the default offset 5.105, the mask sits at -5.105 and the scroll at 0.
		this.bgMask.transform.localPosition = Vector3.Lerp(Vector3.left * 2f * this.bgMaskOffset, Vector3.zero, Mathf.Min(1f, 1f - this.timer / this.startTimer));
		this.bgGO.transform.position = this.bgPos;
		this.scrollGO.transform.localPosition = Vector3.Lerp(Vector3.left * this.bgMaskOffset, Vector3.right * this.bgMaskOffset, Mathf.Min(1f, 1f - this.timer / this.startTimer));
	}

	protected void UpdateGemScore()
	{
		if (this.currPhase != InterbreathScoreScreen.PHASES.GEMSCORE)
		{
			this.currPhase = InterbreathScoreScreen.PHASES.GEMSCORE;
			this.bgMask.transform.localPosition = Vector3.zero;
			this.bgGO.transform.position = this.bgPos;
			this.scrollGO.transform.localPosition = Vector3.right * (this.bgMaskOffset + 0.845f);
			this.startTimer = this.p2Time;
			this.timer += this.p2Time;
		}
		float progress = Mathf.Min(1f, 1f - this.timer / this.startTimer);
		// Three gems fill bar1, and the miles text climbs by ten over that span.
		this.bar1.SetFrac(progress * this.gemScore / 3f);
		this.milesText.text = "+" + Mathf.FloorToInt(10f + 10f * progress * this.gemScore / 3f) + " miles";
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateCoinScore);
			if (this.bar1End != null && this.inkFX != null)
			{
				// An ink effect marks the end of bar1 as the gem fill completes.
				Object.Instantiate(this.inkFX, this.bar1End.position, this.inkFX.transform.rotation);
			}
		}
	}

	protected void UpdateCoinScore()
	{
		if (this.currPhase != InterbreathScoreScreen.PHASES.COINSCORE)
		{
			this.currPhase = InterbreathScoreScreen.PHASES.COINSCORE;
			this.startTimer = this.p3Time;
			this.timer += this.p3Time;
			this.bar1Frac = this.gemScore / 3f;
			// The gem phase's full miles, 10 + 10*gems/3, for example +20 for 3 gems.
			this.currMiles = Mathf.FloorToInt(10f + 10f * this.gemScore / 3f);
			this.coinBarBG.gameObject.SetActive(true);
			this.coinBar.gameObject.SetActive(true);
			this.coinBarBG.FadeInCoins(0.1f);
			this.coinBar.FadeInCoins(0.1f);
			this.coinBar.RunFrac(1f, this.timer);
		}
		float progress = Mathf.Min(1f, 1f - this.timer / this.startTimer);
		float coinFrac = progress * this.coinScore / this.maxCoinScore;
		// Coin progress stacks on the gem fill and spills into bar2 past 1. With bar1Frac 2/3 and
		// 8 of 12 coins, the total at full progress is 4/3, which leaves bar1 full and bar2 at
		// 1/3.
		if (coinFrac + this.bar1Frac > 1f)
		{
			this.bar1.SetFrac(1f);
			this.bar2.SetFrac(coinFrac + this.bar1Frac - 1f);
		}
		else
		{
			this.bar1.SetFrac(this.bar1Frac + coinFrac);
		}
		// Miles add ten per full coin bar on top of the gem total; in that example, 16 plus 6.67
		// floors to 22.
		this.milesText.text = "+" + Mathf.FloorToInt(this.currMiles + 10f * coinFrac) + " miles";
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollOut);
			// The end effect goes to XFill when coins equal the scaled max, to bar1End if the
			// total stayed under one bar, and otherwise to bar2End; coinFrac here is this last
			// frame's value.
			if (this.coinScore == this.maxCoinScore)
			{
				if (this.XFill != null)
				{
					this.XFill.SetActive(true);
				}
				if (this.inkFX != null)
				{
					Object.Instantiate(this.inkFX, this.XFill.transform.position, this.inkFX.transform.rotation);
				}
			}
			else if (coinFrac + this.bar1Frac < 1f)
			{
				if (this.bar1End != null && this.inkFX != null)
				{
					Object.Instantiate(this.inkFX, this.bar1End.position, this.inkFX.transform.rotation);
				}
			}
			else if (this.bar2End != null && this.inkFX != null)
			{
				Object.Instantiate(this.inkFX, this.bar2End.position, this.inkFX.transform.rotation);
			}
		}
	}

	protected void UpdateScrollOut()
	{
		if (this.currPhase != InterbreathScoreScreen.PHASES.SCROLLOUT)
		{
			this.currPhase = InterbreathScoreScreen.PHASES.SCROLLOUT;
			this.startTimer = this.p4Time;
			this.timer += this.p4Time;
			this.coinBar.FadeOutCoins(0.1f);
			this.coinBarBG.FadeOutCoins(0.1f);
		}
		// Scrolling out moves the mask from 0 to two offsets right, while the scroll crosses from
		// left to right once more.
		this.bgMask.transform.localPosition = Vector3.Lerp(Vector3.zero, Vector3.right * 2f * this.bgMaskOffset, Mathf.Min(1f, 1f - this.timer / this.startTimer));
		this.bgGO.transform.position = this.bgPos;
		this.scrollGO.transform.localPosition = Vector3.Lerp(Vector3.left * this.bgMaskOffset, Vector3.right * this.bgMaskOffset, Mathf.Min(1f, 1f - this.timer / this.startTimer));
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = null;
			base.gameObject.SetActive(false);
		}
	}
}
