/*
 * Draws a fill bar as a row of coin sprites and shows a fraction from 0 to 1 by lighting the coins
 * whose share of the row is at or below it. ReInit lays out the row by cloning the first coin from
 * the object pool. SetFrac jumps straight to a value, while RunFrac starts a timed blend that
 * Update advances each frame; both end in SetBarToFrac, which also parks an optional head coin on
 * the last lit coin.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinBar : MonoBehaviour {
	public SpriteRenderer firstCoin;
	public Sprite secondCoinSprite;

	public int coinNum = 10;
	public float coinSpacing = 0.227f;
	public GameObject headCoin;
	public bool orderBack = true;
	
	public FadeMeInOut bg;
	
	protected float coinFracInterval;
	protected float currFrac;
	protected float targetFrac;
	
	protected float startFrac;
	
	protected List<SpriteRenderer> coins;
	
	protected float timer;
	protected float startTime;
	
	public void SetFrac(float val)
	{
		// Setting all three values together means a blend that is still running only lerps from
		// val to val, so the bar stays put.
		currFrac = targetFrac = startFrac = val;
		
		SetBarToFrac();
	}
	
	public void RunFrac(float targetFrac, float time = 1.0f)
	{
		startFrac = currFrac;
		// A time of zero or less leaves the bar unchanged, since UpdateRunFrac skips whenever
		// timer is not above zero.
		timer = startTime = time;
		this.targetFrac = targetFrac;
	}
	
	public void FadeOutCoins(float time = 0.5f)
	{
		foreach(SpriteRenderer spr in coins)
		{
			spr.GetComponent<FadeMeInOut>().FadeOut(time);
		}
		
		if(headCoin != null)
		{
			if(headCoin.GetComponent<FadeMeInOut>() != null)
			{
				headCoin.GetComponent<FadeMeInOut>().FadeOut(time);
			}
			else
			{
				headCoin.SetActive(false);
			}
		}
		
		if(bg != null)
		{
			bg.FadeOut(time);
		}
	}
	
	public void FadeInCoins(float time = 0.5f)
	{
		foreach(SpriteRenderer spr in coins)
		{
			spr.GetComponent<FadeMeInOut>().FadeIn(time);
		}
		
		if(headCoin != null && currFrac > 0.0f && headCoin.GetComponent<FadeMeInOut>() != null)
		{
			headCoin.GetComponent<FadeMeInOut>().FadeIn(time);
		}
		else if(headCoin != null && currFrac > 0.0f)
		{
			headCoin.SetActive(true);
		}
		
		if(bg != null)
		{
			bg.FadeIn(time);
		}
	}
	
	public void ReInit(int count)
	{
		coinNum = count;
		
		if(coins != null)
		{
			// Starts at 1 because index 0 is firstCoin itself, which is kept and added back rather
			// than pooled.
			for(int i = 1; i < coins.Count; ++i)
			{
				ObjectPooling.S_ReturnObjToPool(coins[i].gameObject, false);
			}
			
			coins.Clear();
		}
		else
		{
			coins = new List<SpriteRenderer>();
		}
		
		coins.Add(firstCoin);
		
		Vector3 pos;
		GameObject goCache;
		Quaternion rot = firstCoin.transform.localRotation;
		
		for(int i = coins.Count; i < coinNum; ++i)
		{
			pos = firstCoin.transform.localPosition;
			// Each clone sits i spacings right of the first coin, with a tiny z step so the coins
			// layer in order; orderBack pushes later coins further back.
			pos.x += i * coinSpacing;
			if(orderBack)
				pos.z += i * coinSpacing * 0.001f;
			else
				pos.z -= i * coinSpacing * 0.001f;
			
			goCache = ObjectPooling.S_GetObjFromPool(firstCoin.gameObject);
			
			coins.Add(goCache.GetComponent<SpriteRenderer>());
			if(secondCoinSprite != null)
			{
				goCache.GetComponent<SpriteRenderer>().sprite = secondCoinSprite;
			}
			
			goCache.transform.parent = firstCoin.transform.parent;
			goCache.transform.localScale = firstCoin.transform.localScale;
			goCache.transform.localPosition = pos;
			goCache.transform.localRotation = rot;
		}
		
		coinFracInterval = 1.0f / coinNum;
		
		SetFrac(0.0f);
	}
	
	// Use this for initialization
	void Awake ()
	{
		ReInit(coinNum);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateRunFrac();
	}
	
	protected void UpdateRunFrac()
	{
		if(timer <= 0.0f)
			return;
		
		timer -= Time.deltaTime;
		
		// With startTime 1 and timer 0.25, the blend is 75% of the way to targetFrac.
		currFrac = Mathf.Lerp(startFrac, targetFrac, 1 - (timer / startTime));
		
		// The last frame's timer usually drops below zero, so the value is set to the target
		// exactly.
		if(timer <= 0.0f)
			currFrac = targetFrac;
		
		SetBarToFrac();
	}
	
	protected void SetBarToFrac()
	{
		float frac = 0;
		for(int i = 0; i < coins.Count; ++i)
		{
			// Example: with 10 coins and currFrac 0.35, coins 0 to 3 (shares 0, 0.1, 0.2, 0.3) are
			// lit, and the head coin ends on coin 3 because each lit coin moves it in turn.
			frac = (1.0f * i) / coins.Count;
			
			if(currFrac != 0.0f && (frac <= currFrac || (currFrac != 0.0f && i==0)))
			{
				coins[i].enabled = true;
				if(headCoin != null)
				{
					if(headCoin != null && !headCoin.activeSelf)
						headCoin.SetActive(true);
					
					headCoin.transform.position = coins[i].transform.position;
					headCoin.transform.position -= Vector3.forward * 0.0005f;
				}
			}
			else
			{
				coins[i].enabled = false;
				if(i == 0 && headCoin != null)
				{
					headCoin.SetActive(false);
				}
			}
		}
	}
}
