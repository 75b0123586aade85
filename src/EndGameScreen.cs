/*
 * Runs the end-of-level results as a chain of timed phases: fade in, count the score up, settle
 * the coin bar, then reveal stars. A static instance set in Awake lets S_DoEndGameScreen and
 * SetMaxScore reach it, and DoEndGameScreen must be called to start the chain. Each phase method
 * sits in updateDelegate and runs from Update. On its first frame it notices that currPhase
 * differs, sets up its timer, and hands over to the next method when the timer runs out. The last
 * phase saves stars, level rating and high score.
 */
using UnityEngine;

public class EndGameScreen : MonoBehaviour {
	
	protected enum PHASES
	{
		READY,
		FADEIN,
		SCOREINCREASE,
		ADDSCORESTUFF,
		SHOWSTARS
	}
	
	protected static EndGameScreen egs;
	
	public bool replayOnZeroStars;
	
	public CoinBar coinBar;
	public NumberRunner scoreText;
	
	public GameObject starParticles;
	public SpriteRenderer[] starSpriteGOs;
	public Sprite starSprite;
	
	public int rating1 = 50;
	public int rating2 = 6000;
	public int rating3 = 9000;
	public int maxScore = 10000;
	
	protected int currStarRating;
	
	public FadeMeInOut[] fadeInElements;
	public FadeMeInOut[] endElements;
	public FadeMeInOut[] fadeoutOnStart;
	
	public FadeMeInOut blankBG;
	public FadeMeInOut congratBG;
	
	protected PHASES currPhase;
	protected float timer;
	protected float startTime;
	
	protected int subPhase;
	protected float subTimer;
	
	protected float p1Time = 0.5f;
	protected float p2Time = 1.5f;
	protected float p3Time = 0.5f;
	protected float p4Time = 2.5f;
	
	protected int currScore;
	
	protected GlobalSettings.DelegateVoid updateDelegate;
	
	public static void SetMaxScore(int val)
	{
		if(egs == null)
			return;
		
		egs.maxScore = val;
	}
	
	public static int S_DoEndGameScreen()
	{
		if(egs == null)
			return 0;
		
		return egs.DoEndGameScreen();
	}
	
	public virtual int DoEndGameScreen()
	{
		gameObject.SetActive(true);
		
		// With the default thresholds, a score of 7000 earns 2 stars. Below rating1 the rating
		// keeps its earlier value, which is 0 on a new instance.
		if(WinConController.CurrScore() >= rating3)
			currStarRating = 3;
		else if(WinConController.CurrScore() >= rating2)
			currStarRating = 2;
		else if(WinConController.CurrScore() >= rating1)
			currStarRating = 1;
		
		updateDelegate = UpdateFadeIn;
		
		SendAnalyticsViewOnStart.SendEvent("Level_" + Application.loadedLevelName, "Total Score", WinConController.CurrScore());
		SendAnalyticsViewOnStart.SendEvent("Level_" + Application.loadedLevelName, "Star Rating", currStarRating);
		
		if(currStarRating == 0 && blankBG != null)
		{
			blankBG.FadeIn(0.5f);
		}
		
		if(currStarRating > 0 && congratBG != null)
		{
			congratBG.FadeIn(0.5f);
		}
		
		return currStarRating;
	}
	
	public virtual void OnReplay()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void OnContinue()
	{
			// With replayOnZeroStars set, a zero-star result reloads the current level instead of
			// going to level select.
			if(replayOnZeroStars && currStarRating == 0)
			{
				OnReplay();
				return;
			}
			
			SceneLoader.LoadScene("LevelSelect", true);
	}
	
	void OnDestroy()
	{
		if(egs == this)
			egs = null;
	}
	
	// Use this for initialization
	void Awake ()
	{
		egs = this;
		
		// An empty array keeps the Length checks in UpdateShowStars valid when no star slots are
		// assigned.
		if(starSpriteGOs == null)
		{
			starSpriteGOs = new SpriteRenderer[0];
		}
		
		if(endElements != null)
		{
			foreach(FadeMeInOut fmio in endElements)
			{
				// End elements stay hidden until the star phase finishes.
				fmio.gameObject.SetActive(false);
			}
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(updateDelegate != null)
			updateDelegate();
	}
	
	protected void UpdateFadeIn()
	{
		if(currPhase != PHASES.FADEIN)
		{
			currPhase = PHASES.FADEIN;
			subPhase = 0;
			startTime = timer = p1Time;
			
			if(fadeInElements != null)
			{
				foreach(FadeMeInOut fmio in fadeInElements)
				{
					if(fmio == null)
						continue;
					
					fmio.FadeIn(timer);
				}
			}
			
			coinBar.SetFrac(0.0f);
			
			if(fadeoutOnStart != null)
			{
				foreach(FadeMeInOut fmio in fadeoutOnStart)
				{
					if(fmio == null)
						continue;
					
					// Child faders of each faded object also fade, over a fixed 0.5 s rather than
					// the phase time.
					fmio.FadeOut(timer);
					FadeMeInOut[] childFaders = fmio.GetComponentsInChildren<FadeMeInOut>();
					foreach(FadeMeInOut childFader in childFaders)
					{
						childFader.FadeOut(0.5f);
					}
				}
			}
		}
		
		timer -= Time.deltaTime;
		
		if(timer <= 0.0f)
		{
			updateDelegate = UpdateScoreIncrease;
		}
	}
	
	protected void UpdateScoreIncrease()
	{
		if(currPhase != PHASES.SCOREINCREASE)
		{
			currPhase = PHASES.SCOREINCREASE;
			subPhase = 0;
			startTime = timer = p2Time;
			
			currScore = WinConController.CurrScore();
			
			coinBar.SetFrac(0.0f);
			// The bar fills to score over maxScore, so 7000 of 10000 gives 0.7, in step with the
			// number count.
			coinBar.RunFrac(1.0f * currScore / maxScore, timer);
			
			scoreText.SetNum(0);
			scoreText.RunNum(currScore, timer);
		}
		
		timer -= Time.deltaTime;
		
		if(timer <= 0.0f)
		{
			updateDelegate = UpdateAddScore;
		}
	}
	
	protected void UpdateAddScore()
	{
		if(currPhase != PHASES.ADDSCORESTUFF)
		{
			currPhase = PHASES.ADDSCORESTUFF;
			subPhase = 0;
			startTime = timer = p3Time;
			
			// Runs the bar again from its current value to the same target over this phase, then
			// rereads the score that is saved at the end.
			coinBar.RunFrac(1.0f * currScore / maxScore, timer);
			currScore = WinConController.CurrScore();
		}
		
		timer -= Time.deltaTime;
		
		if(timer <= 0.0f)
		{
			updateDelegate = UpdateShowStars;
		}
	}
	
	protected void UpdateShowStars()
	{
		if(currPhase != PHASES.SHOWSTARS)
		{
			currPhase = PHASES.SHOWSTARS;
			subPhase = 0;
			startTime = timer = p4Time;
			// Zero makes the first star appear on this phase's first frame.
			subTimer = 0.0f;
		}
		
		timer -= Time.deltaTime;
		
		// Waits until the phase time is over and every earned star has been counted. Clearing
		// updateDelegate makes this block run once.
		if(timer <= 0.0f && subPhase >= currStarRating)
		{
			updateDelegate = null;
			foreach(FadeMeInOut fmio in endElements)
			{
				fmio.FadeIn(0.1f);
			}
			
			PlayerMetaData.AddStars(currStarRating);
			StarCounter.starCountBuffer += currStarRating;
			
			// The stored rating and high score only ever rise here.
			if(LevelProgressionManager.GetLevelRating(Application.loadedLevelName) < currStarRating)
			{
				LevelProgressionManager.SetLevelRating(Application.loadedLevelName, currStarRating);
			}
			
			if(LevelProgressionManager.GetLevelHiScore(Application.loadedLevelName) < currScore)
			{
				LevelProgressionManager.SetLevelHiScore(Application.loadedLevelName, currScore);
			}
		}
		
		subTimer -= Time.deltaTime;
		
		if(subTimer <= 0.0f && subPhase < currStarRating)
		{
			// Stars beyond the number of slots still advance subPhase but show nothing; the
			// divisor below is never zero, since this branch needs at least one earned star.
			if(subPhase < starSpriteGOs.Length)
			{
				starSpriteGOs[subPhase].sprite = starSprite;
				
				if(starParticles != null)
				{
					GameObject.Instantiate(starParticles, starSpriteGOs[subPhase].transform.position, Quaternion.identity);
				}
			}
			
			++subPhase;
			// Stars appear evenly across the phase, for example every 2.5/3 seconds with three
			// star slots; with no slots, the stars earned are counted across it.
			subTimer += startTime / (starSpriteGOs.Length > 0 ? starSpriteGOs.Length : currStarRating);
		}
	}
}
