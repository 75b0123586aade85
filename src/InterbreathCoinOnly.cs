/*
 * Plays a timed coin summary as a chain of phase handlers. InitScoreScreen stores the scores,
 * shows the object and installs UpdateScrollIn. Update then calls whichever handler updateDelegate
 * holds. Each handler does its entry setup once, while currPhase still differs from its own phase,
 * then counts the shared timer down and swaps in the next handler at zero. The order is scroll-in,
 * COINSCORE, BIGCOINSCORE, show-perfect and scroll-out, after which the delegate is cleared and
 * the object hides.
 */
using UnityEngine;

public class InterbreathCoinOnly : MonoBehaviour
{
	protected enum PHASES
	{
		READY,
		SCROLLIN,
		BIGCOINSCORE,
		COINSCORE,
		SHOWPERFECT,
		SCROLLOUT
	}

	/// <summary>
	/// Awake sets this, and OnDestroy clears it only if it still points here, so S_InitScoreScreen
	/// does nothing when no instance exists.
	/// </summary>
	protected static InterbreathCoinOnly ibco;

	protected InterbreathCoinOnly.PHASES currPhase;

	public AnimatorTriggerer[] perfectFeedbackText;

	public CoinBar coinBarBG;

	public CoinBar coinBar;

	protected int gemScore;

	protected int coinScore;

	protected int maxCoinScore;

	protected float p1Time;

	protected float p2Time;

	protected float p3Time;

	protected float p4Time;

	protected float p5Time;

	protected float timer;

	protected float startTimer;

	protected int currMiles = 10;

	protected GlobalSettings.DelegateVoid updateDelegate;

	public static void S_InitScoreScreen(float totalTime, int gemScore, int coinScore, int maxScore)
	{
		if (ibco == null)
		{
			return;
		}
		ibco.InitScoreScreen(totalTime, gemScore, coinScore, maxScore);
	}

	public void InitScoreScreen(float totalTime, int gemScore, int coinScore, int maxScore)
	{
		// Coins are counted net of gems. Above a max of 100, all three scores are divided by 100
		// with integer division, so gems 300, coins 1000 and max 1500 become 3, 7 and 15.
		coinScore -= gemScore;
		if (maxScore > 100)
		{
			int divisor = 100;
			maxScore /= divisor;
			coinScore /= divisor;
			gemScore /= divisor;
		}
		// A zero duration is raised to 0.1 so each phase still gets a nonzero length.
		if (totalTime == 0f)
		{
			totalTime = 0.1f;
		}
		// In play order, the phases take 20%, 30%, 20%, 30% and 20% of totalTime.
		this.p1Time = (this.p5Time = totalTime * 0.2f);
		this.p2Time = totalTime * 0.3f;
		this.p3Time = totalTime * 0.2f;
		this.p4Time = totalTime * 0.3f;
		this.gemScore = gemScore;
		this.coinScore = coinScore;
		this.maxCoinScore = maxScore;
		// READY matches no handler, so the first UpdateScrollIn frame always runs its entry setup.
		this.currPhase = InterbreathCoinOnly.PHASES.READY;
		base.gameObject.SetActive(true);
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollIn);
	}

	private void OnDestroy()
	{
		if (ibco == this)
		{
			ibco = null;
		}
	}

	private void Awake()
	{
		ibco = this;
		base.gameObject.SetActive(false);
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
		if (this.currPhase != InterbreathCoinOnly.PHASES.SCROLLIN)
		{
			this.currPhase = InterbreathCoinOnly.PHASES.SCROLLIN;
			this.startTimer = this.p1Time;
			// Adding rather than assigning lets any overshoot below zero from the previous phase
			// shorten this one.
			this.timer += this.p1Time;
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateCoinScore);
		}
	}

	protected void UpdateCoinScore()
	{
		if (this.currPhase != InterbreathCoinOnly.PHASES.COINSCORE)
		{
			this.currPhase = InterbreathCoinOnly.PHASES.COINSCORE;
			this.startTimer = this.p2Time;
			this.timer += this.p2Time;
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateBigCoinScore);
		}
	}

	protected void UpdateBigCoinScore()
	{
		if (this.currPhase != InterbreathCoinOnly.PHASES.BIGCOINSCORE)
		{
			this.currPhase = InterbreathCoinOnly.PHASES.BIGCOINSCORE;
			this.startTimer = this.p3Time;
			this.timer += this.p3Time;
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateShowPerfect);
		}
	}

	protected void UpdateShowPerfect()
	{
		if (this.currPhase != InterbreathCoinOnly.PHASES.SHOWPERFECT)
		{
			this.currPhase = InterbreathCoinOnly.PHASES.SHOWPERFECT;
			this.startTimer = this.p4Time;
			this.timer += this.p4Time;
			int perfectTextNum = 0;
			// Net coins plus gems choose the feedback: at least the max picks entry 0, at least
			// 80% entry 1, at least 60% entry 2, and anything lower picks none. With 7 and 3
			// against 15, the total of 10 clears only the 9 mark and triggers entry 2.
			if (this.coinScore + this.gemScore >= this.maxCoinScore)
			{
				perfectTextNum = 1;
			}
			else if (this.coinScore + this.gemScore >= this.maxCoinScore * 0.8f)
			{
				perfectTextNum = 2;
			}
			else if (this.coinScore + this.gemScore >= this.maxCoinScore * 0.6f)
			{
				perfectTextNum = 3;
			}
			// Feedback is skipped when the array has fewer entries than the chosen number.
			if (perfectTextNum > 0 && perfectTextNum <= this.perfectFeedbackText.Length)
			{
				this.perfectFeedbackText[perfectTextNum - 1].TriggerStart();
			}
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateScrollOut);
		}
	}

	protected void UpdateScrollOut()
	{
		if (this.currPhase != InterbreathCoinOnly.PHASES.SCROLLOUT)
		{
			this.currPhase = InterbreathCoinOnly.PHASES.SCROLLOUT;
			this.startTimer = this.p5Time;
			this.timer += this.p5Time;
		}
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			this.updateDelegate = null;
			base.gameObject.SetActive(false);
		}
	}
}
