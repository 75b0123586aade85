/*
 * Runs a three-second end-of-run transition. DoEndGameScreen shows the screen, reads the scores,
 * starts the cloud effects and moves the character out, then UpdateTimer counts down. With one
 * second left it despawns the level, fills the result elements with distance, best, coins and a
 * random tip, and stops background motion; at zero the delegate is cleared.
 */
using UnityEngine;

public class NewEndScreen : EndGameScreen
{
	public WaveText dist;

	public WaveText top;

	public WaveText coins;

	public WaveText tip;

	public CloudsScroller darkClouds;

	public AnimatorTriggerer overClouds;

	public GameObject elements;

	public GameObject finishLine;

	public InLevelClaude inLvlClaude;

	protected float distTravelled;

	protected float bestDist;

	protected float currDist;

	protected bool doneCleanup;

	public override void OnReplay()
	{
		// Reloading the current level gives fresh objects, so doneCleanup starts false again and
		// Start hides the screen anew.
		Application.LoadLevel(Application.loadedLevel);
	}

	public override int DoEndGameScreen()
	{
		base.gameObject.SetActive(true);
		this.timer = 3f;
		this.bestDist = Mathf.Round(LastBestLine.GetLastBest(string.Empty));
		this.currDist = Mathf.Round(DistanceCounter.GetDistanceTravelled());
		// The coin score is shown in hundreds, using integer division.
		this.currScore = WinConController.CurrScore() / 100;
		this.updateDelegate = new GlobalSettings.DelegateVoid(this.UpdateTimer);
		if (this.darkClouds != null)
		{
			// The dark clouds scroll over the same three seconds as the timer.
			this.darkClouds.StartScroll(this.timer);
		}
		if (this.overClouds != null)
		{
			this.overClouds.TriggerStart();
		}
		if (this.inLvlClaude != null)
		{
			this.inLvlClaude.MoveOut(1f);
		}
		return currStarRating;
	}

	private void Start()
	{
		// The screen and its elements stay hidden until DoEndGameScreen runs.
		base.gameObject.SetActive(false);
		if (this.elements != null)
		{
			this.elements.SetActive(false);
		}
	}

	private void Update()
	{
		if (this.updateDelegate != null)
		{
			this.updateDelegate();
		}
	}

	protected void UpdateTimer()
	{
		this.timer -= Time.deltaTime;
		// doneCleanup makes this block run once, two seconds in.
		if (this.timer <= 1f && !this.doneCleanup)
		{
			this.doneCleanup = true;
			Despawner.DespawnAll(0f);
			this.InitElements();
			BossGiantHead.ForceEnd();
			GlobalSettings.bgMoving = false;
			GlobalSettings.moveTimescale = 1f;
		}
		if (this.timer <= 0f)
		{
			this.updateDelegate = null;
		}
	}

	protected void InitElements()
	{
		if (this.elements != null)
		{
			this.elements.SetActive(true);
		}
		float best = Mathf.Round(LastBestLine.GetLastBest(string.Empty));
		float travelled = Mathf.Round(DistanceCounter.GetDistanceTravelled());
		// The best shown includes this run, so beating 120 with 150 reads "Best: 150m".
		best = Mathf.Max(best, travelled);
		this.dist.SetText(travelled + "m");
		this.top.SetText("Best: " + best + "m");
		this.coins.SetText(this.currScore + "x");
		this.tip.SetText(this.GetProtip());
		if (this.finishLine != null)
		{
			this.finishLine.transform.position = Vector3.right * 14f;
		}
	}

	protected string GetProtip()
	{
		// Integer Random.Range excludes 18, so one of cases 0 to 17 is picked with equal chance.
		switch (Random.Range(0, 18))
		{
		case 0:
			return "Try the practice mode if you want to focus on breathing.";
		case 1:
			return "For the best effect, try to play for 5 minutes a day!";
		case 2:
			return "If you can hear yourself breathing, you might be breathing too deeply.";
		case 3:
			return "Take comfortable breaths! Don't breathe too deeply.";
		case 4:
			return "Panic attacks never harm anyone - you're safe!";
		case 5:
			return "Breathe with your belly to best reduce anxiety.";
		case 6:
			return "Use Calm School to track your anxiety!";
		case 7:
			return "Share Flowy with a friend from the Feedback menu";
		case 8:
			return "Give us feedback in the Feedback menu!";
		case 9:
			return "Use Calm School to see if Flowy is working for you";
		case 10:
			return "Test your anxiety in Calm School!";
		case 11:
			return "Change how fast you’re breathing in the menu!";
		case 12:
			return "If you don’t want distractions, try practice mode!";
		case 13:
			return "Breathe into your stomach not your chest";
		case 14:
			return "If your shoulders are rising, you might be breathing too shallow.";
		case 15:
			return "Your body breathes for you! You don’t need to tell it to.";
		case 16:
			return "Breathe out smoothly to help even out your mood";
		case 17:
			return "Breathing out for longer than you breathe in calms you down!";
		default:
			return "Breathing out for longer than you breathe in calms you down!";
		}
	}
}
