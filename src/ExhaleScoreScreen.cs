/*
 * Plays the per-turn score tally. Queued symbol objects fly into a bar while the number counts up
 * by the base score, then by the ring score, then by the game multiplier, and finally moves up to
 * a top counter. A static instance set in Awake lets other code queue symbol prefabs, register a
 * bonus effect object and start the sequence with S_InitDoScore. Four phase methods are chained
 * through updateDelegate, each setting up on its first frame. Later phases add their time to the
 * leftover timer, so any frame overshoot carries over. The coin bar follows the shown number
 * divided by scorebarMax, capped at 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ExhaleScoreScreen : MonoBehaviour {
	
	protected enum PHASES
	{
		READY,
		FADEIN,
		SCOREINCREASE,
		MULTIPLYSCORE,
		ADDING
	}
	
	protected static ExhaleScoreScreen ehs;
	
	public FadeMeInOut missedFMIO;
	
	public CoinBar scoreBar;
	public GameObject barCenter;
	public NumberRunner scoreText;
	public NumberRunner scoreTop;
	
	public FadeMeInOut[] fadeInElements;
	
	public GameObject multiplierPos;
	public GameObject multiplierFxPrefab;
	
	public GameObject symbolGOStartPos;
	
	protected GameObject multiplerFxGO;
	
	public AnimatorTriggerer[] perfectFeedbackText;
	
	public GameObject BIFxPos;
	
	protected int scorebarMax = 5000;
	
	protected int subPhase;
	
	protected int score;
	protected int ringScore;
	
	protected PHASES currPhase;
	protected GlobalSettings.DelegateVoid updateDelegate;
	
	protected float timer;
	protected float startTime;
	
	protected float p1Time;
	protected float p2Time;
	protected float p3Time;
	protected float p4Time;
	
	protected List<GameObject> symbolPrefabs;
	protected List<GameObject> spawnedSymbolPrefabs;
	protected float symbolPrefabInterval;
	
	protected float symbolPrefabSpacing = 0.5f;
	
	protected float subTimer;
	
	protected GameObject biScoreFx;
	protected Vector3 biFxStartPos;
	
	public static void S_InitDoScore(float fadeInTime, float exTime, int score, 
		int ringScore, bool hasFinish, int maxScore = 5000, int turn = 0)
	{
		if(ehs == null)
			return;
		
		ehs.InitDoScore(fadeInTime, exTime, score, ringScore, hasFinish, maxScore, turn);
	}
	
	public static void AddSymbolPrefab(GameObject go)
	{
		if(ehs == null)
			return;
		
		if(go != null)
			ehs.symbolPrefabs.Add(go);
	}
	
	public static void SetBIScoreFX(GameObject go)
	{
		if(ehs == null)
			return;
		
		ehs.biScoreFx = go;
		// The effect's position at registration is where its flight toward BIFxPos starts.
		ehs.biFxStartPos = go.transform.position;
	}
	
	public static void S_Reset()
	{
		if(ehs == null)
			return;
		
		ehs.Reset();
	}
	
	public static GameObject[] GetSymbolPrefabs()
	{
		if(ehs == null)
			return null;
		
		// ToArray returns a new array, so callers cannot change the queue through it.
		return ehs.symbolPrefabs.ToArray();
	}
	
	public void Reset()
	{
		if(symbolPrefabs != null)
		{
			symbolPrefabs.Clear();
		}
	}
	
	public void InitDoScore(float fadeInTime, float exTime, int score, int ringScore, 
		bool hasFinish, int maxScore, int turn)
	{
		gameObject.SetActive(true);
		
		p1Time = fadeInTime;
		// Each of the three later phases gets a third of exTime; an exTime of 3 gives 0.99 s each.
		p2Time = p3Time = p4Time = exTime * 0.33f;
		
		updateDelegate = UpdateFadeIn;
		
		this.score = 0;
		// Without a finish, the base score is zero and queued symbols are dropped, so only the
		// ring score is tallied.
		if(hasFinish)
			this.score = score;
		else
			symbolPrefabs.Clear();
		
		this.ringScore = ringScore;
		
		scoreText.SetNum(0);
		
		if(!hasFinish && missedFMIO != null)
		{
			missedFMIO.FadeIn(0.5f);
			missedFMIO.FadeOut(0.5f);
		}
		
		this.scorebarMax = maxScore;
		
		//Analytics
		SendAnalyticsViewOnStart.SendEvent("Level_" + Application.loadedLevelName, "Turn_" + turn , "Exhale_Score", Mathf.CeilToInt(((this.score + ringScore) * WinConController.Multiplier())));
	}
	
	void OnDestroy()
	{
		if(ehs == this)
			ehs = null;
	}
	
	// Use this for initialization
	void Awake ()
	{
		ehs = this;
		
		symbolPrefabs = new List<GameObject>();
		spawnedSymbolPrefabs = new List<GameObject>();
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
			
			// The score number starts at the bar center and moves up only in UpdateAdding.
			scoreText.transform.position = barCenter.transform.position;
			
			startTime = timer = p1Time;
			if(fadeInElements != null)
			{
				foreach(FadeMeInOut fmio in fadeInElements)
				{
					fmio.FadeIn(timer);
				}
			}
			
			scoreBar.FadeInCoins(0.5f);
			
			subTimer = 0.0f;
			if(symbolPrefabs.Count > 0)
				symbolPrefabInterval = startTime / symbolPrefabs.Count;
			
			scoreBar.SetFrac(0.0f);
		}
		
		timer -= Time.deltaTime;
		subTimer -= Time.deltaTime;
		
		if(subTimer <= 0.0f && spawnedSymbolPrefabs.Count < symbolPrefabs.Count)
		{
			subTimer += symbolPrefabInterval;
			
			Vector3 pos = this.symbolGOStartPos.transform.position;
			// Each symbol sits 0.5 further right and 0.05 lower in z than the one before it,
			// indexed by how many are already out.
			pos.x += spawnedSymbolPrefabs.Count * symbolPrefabSpacing;
			pos.z -= spawnedSymbolPrefabs.Count * symbolPrefabSpacing * 0.1f;
			
			GameObject goCache = ObjectPooling.S_GetObjFromPool(symbolPrefabs[spawnedSymbolPrefabs.Count]);
			
			CoinScatter cs = goCache.GetComponent<CoinScatter>();
			if(cs != null)
				cs.Reset();
			
			goCache.transform.position = pos;
			
			spawnedSymbolPrefabs.Add(goCache);
		}
		
		if(timer <= 0.0f)
		{
			updateDelegate = UpdateScoreIncrease;
			
			// Symbols still queued when time runs out are placed all at once, so every one reaches
			// the bar. The queue is then cleared for the next turn.
			while(spawnedSymbolPrefabs.Count < symbolPrefabs.Count)
			{
				Vector3 pos = this.symbolGOStartPos.transform.position;
				pos.x += spawnedSymbolPrefabs.Count * symbolPrefabSpacing;
				pos.z -= spawnedSymbolPrefabs.Count * symbolPrefabSpacing * 0.1f;
				
				GameObject goCache = ObjectPooling.S_GetObjFromPool(symbolPrefabs[spawnedSymbolPrefabs.Count]);
				
				goCache.transform.position = pos;
				
				spawnedSymbolPrefabs.Add(goCache);
			}
			
			symbolPrefabs.Clear();
		}
		
		if(biScoreFx != null && timer > 0.5f * startTime)
			biScoreFx.transform.position = Vector3.Lerp(biFxStartPos, BIFxPos.transform.position, 1.0f - (timer - 0.5f * startTime) / (0.5f * startTime));
	}
	
	protected void UpdateScoreIncrease()
	{
		if(currPhase != PHASES.SCOREINCREASE)
		{
			currPhase = PHASES.SCOREINCREASE;
			subPhase = 0;
			
			// Adding to timer rather than setting it keeps the overshoot from the last phase, so
			// startTime comes out slightly below p2Time.
			startTime = timer += p2Time;
			
			scoreText.SetNum(0);
			if(score != 0.0f)
			{
				scoreText.RunNum(score, startTime * 0.4f);
				scoreText.GetComponent<ScalePulser>().Pulse();
			}
			
			// The bonus effect gets 70% of the phase to reach the bar center and fades over 80% of
			// that time.
			subTimer = startTime * 0.7f;
			if(biScoreFx != null && biScoreFx.GetComponentInChildren<FadeMeInOut>() != null)
			{
				biScoreFx.GetComponentInChildren<FadeMeInOut>().FadeOut(subTimer * 0.8f);
			}
		}
		
		timer -= Time.deltaTime;
		subTimer -= Time.deltaTime;
		
		if(subPhase == 0)
		{
			foreach(GameObject goCache in spawnedSymbolPrefabs)
			{
				if(goCache != null)
					goCache.transform.position = Vector3.Lerp(goCache.transform.position, barCenter.transform.position, (startTime - timer) / startTime);
			}
			
			if(biScoreFx != null && subTimer > 0.0f)
			{
				biScoreFx.transform.position = Vector3.Lerp(BIFxPos.transform.position, barCenter.transform.position, 1.0f - (subTimer) / (0.7f * startTime));
			}
		}
		
		// With 30% of the phase left, the ring score is counted on top and the symbols and bonus
		// effect are removed; setting subPhase to 1 makes this happen once.
		if(timer < startTime * 0.3f && subPhase == 0) {
			subPhase = 1;
			if(ringScore != 0.0f)
			{
				scoreText.GetComponent<ScalePulser>().Pulse();
				scoreText.RunNum(score + ringScore, startTime * 0.3f);
			}
			foreach(GameObject goCache in spawnedSymbolPrefabs)
			{
				ObjectPooling.S_ReturnObjToPool(goCache, false);
			}
			
			Destroy(biScoreFx);
			biScoreFx = null;
			
			spawnedSymbolPrefabs.Clear();
		}
		
		if(timer <= 0.0f)
		{
			updateDelegate = UpdateMultiplyScore;
		}
		
		scoreBar.SetFrac(Mathf.Min(1.0f,(1.0f * scoreText.GetCurrNum() / scorebarMax)));
	}
	
	protected void UpdateMultiplyScore()
	{
		if(currPhase != PHASES.MULTIPLYSCORE)
		{
			currPhase = PHASES.MULTIPLYSCORE;
			subPhase = 0;
			
			startTime = timer += p3Time;
			
			if(multiplierFxPrefab != null && multiplierPos != null)
			{
				multiplerFxGO = Instantiate(multiplierFxPrefab, multiplierPos.transform.position, multiplierFxPrefab.transform.rotation) as GameObject;
				
				Text t = multiplerFxGO.GetComponentInChildren<Text>();
				
				// The effect then flies from multiplierPos to the bar center over the first 70% of
				// the phase.
				t.text = "x" + WinConController.Multiplier();
				
				UIController.PutAsChild(multiplerFxGO);
			}
		}
		
		timer -= Time.deltaTime;
		
		if(multiplerFxGO != null && subPhase == 0)
			multiplerFxGO.transform.position = Vector3.Lerp(multiplierPos.transform.position, barCenter.transform.position, (startTime - timer) / (startTime * 0.7f));
		
		if(timer < startTime * 0.3f && subPhase == 0) {
			subPhase = 1;
			scoreText.GetComponent<ScalePulser>().Pulse();
			// Score 1200, ring score 300 and multiplier 1.5 give 2250; CeilToInt rounds any
			// fraction up.
			scoreText.RunNum(Mathf.CeilToInt((score + ringScore) * WinConController.Multiplier()), startTime * 0.3f);
		}
		
		if(timer <= 0.0f)
		{
			updateDelegate = UpdateAdding;
			
			multiplerFxGO = null;
		}
		
		scoreBar.SetFrac(Mathf.Min(1.0f,(1.0f * scoreText.GetCurrNum() / scorebarMax)));
	}
	
	protected void UpdateAdding()
	{
		if(currPhase != PHASES.ADDING)
		{
			currPhase = PHASES.ADDING;
			subPhase = 0;
			
			startTime = timer += p4Time;
			
			scoreText.GetComponent<FadeMeInOut>().FadeOut(startTime * 0.7f);
			
			int finalScore = Mathf.CeilToInt((score + ringScore) * WinConController.Multiplier());
			
			int perfectTextNum = 0;
			// Ranks the result against scorebarMax. With 5000, a score of 5000 or more picks text
			// 1, 4000 or more text 2, 3000 or more text 3, and anything lower picks none.
			if(finalScore >= scorebarMax)
				perfectTextNum = 1;
			else if(finalScore >= scorebarMax * 0.8f)
				perfectTextNum = 2;
			else if(finalScore >= scorebarMax * 0.6f)
				perfectTextNum = 3;
			
			// A rank with no matching array entry triggers nothing.
			if(perfectTextNum > 0 && perfectTextNum <= perfectFeedbackText.Length)
			{
				perfectFeedbackText[perfectTextNum - 1].TriggerStart();
			}
		}
		
		timer -= Time.deltaTime;
		
		if(scoreText != null  && subPhase == 0 && scoreTop != null)
			scoreText.transform.position = Vector3.Lerp(barCenter.transform.position, scoreTop.transform.position, (startTime - timer) / (startTime * 0.7f));
		
		if(timer < startTime * 0.3f && subPhase == 0 && scoreTop != null) {
			subPhase = 1;
			// The top counter then rolls to the running total over 0.5 s.
			scoreTop.RunNum(WinConController.CurrScore(), 0.5f);
			scoreTop.GetComponent<ScalePulser>().Pulse();
		}
		
		if(timer <= 0.0f)
		{
			updateDelegate = null;
			
			// The bar fades out only when fadeInElements is set.
			if(fadeInElements != null)
			{
				foreach(FadeMeInOut fmio in fadeInElements)
				{
					fmio.FadeOut(0.5f);
				}
				scoreBar.FadeOutCoins(0.5f);
			}
		}
	}
}
