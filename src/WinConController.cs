/*
 * Keeps the game score in a singleton reached through static methods: points arrive through
 * PingScore, are scaled by a capped multiplier, and go either straight into currScore or into a
 * buffer that ApplyScoreBuffer adds later. Reaching targetScore sets the win flag, a separate
 * display score feeds UI progress, and each change refreshes the Text label. The static methods do
 * nothing or return a default when no instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinConController : MonoBehaviour
{
	/// <summary>
	/// Set by the latest Awake and cleared in OnDestroy only if it is still this instance.
	/// </summary>
	public static WinConController wcc;
	
	public int targetScore = 150;
	protected bool hasWon;
	
	public bool useScoreBuffer;

	public int currScore;
	public int currScoreDisp;
	public int currScoreBuffer;
	public int scoreThisRound;

	public float currScoreMultiplier = 1f;
	public float maxMultiplier = 9999f;

	public Text scoreText;
	
	public GlobalSettings.DelegateVoid pingScoreDispDelegate;
	public GlobalSettings.DelegateVoid pingScoreDelegate;

	public static void SetUseScoreBuffer(bool val)
	{
		if (wcc == null)
			return;
		
	}

	public static bool IsUseScoreBuffer()
	{
		if (wcc == null)
			return false;

		return wcc.useScoreBuffer;
	}

	public static void AddPingScoreDelegate(GlobalSettings.DelegateVoid del)
	{
		if (wcc == null)
			return;

		wcc.pingScoreDelegate += del;
	}

	public static void RemovePingScoreDelegate(GlobalSettings.DelegateVoid del)
	{
		if (wcc == null)
			return;

		wcc.pingScoreDelegate -= del;
	}

	public static void IncreaseScoreMultiplier(float val = 1f)
	{
		if (wcc == null)
			return;
		wcc.currScoreMultiplier += val;
		wcc.currScoreMultiplier = Mathf.Min(wcc.maxMultiplier, wcc.currScoreMultiplier);
	}

	public static void ResetScoreMultiplier()
	{
		if (wcc == null)
			return;
		wcc.currScoreMultiplier = 1f;
	}

	public static void Reset()
	{
		if (wcc == null)
			return;

		wcc.currScore = 0;
		wcc.currScoreDisp = 0;
		wcc.currScoreMultiplier = 1f;
		wcc.hasWon = false;
	}

	public static bool HasWin()
	{
		if (wcc == null)
			return false;

		return wcc.hasWon;
	}
	
	/// <summary>
	/// Example: val 3 with multiplier 1.5 gives CeilToInt(4.5) = 5, which is added and returned;
	/// without an instance the raw val comes back.
	/// </summary>
	public static int PingScore(int val = 1, bool useMultiplier = true, bool bypassBuffer = false)
	{
		if (wcc == null)
			return val;

		if (useMultiplier)
			val = Mathf.CeilToInt(val * wcc.currScoreMultiplier);

		if (!wcc.useScoreBuffer || bypassBuffer)
		{
			wcc.currScore += val;
			// Negative values can lower the score, but the clamp keeps it at zero or above.
			wcc.currScore = Mathf.Max(0, wcc.currScore);
			if (wcc.currScore >= wcc.targetScore)
				wcc.hasWon = true;
		}
		else
		{
			wcc.currScoreBuffer += val;
			wcc.currScoreBuffer = Mathf.Max(0, wcc.currScoreBuffer);
		}
		// scoreThisRound takes the value as added on both paths and is not clamped;
		// ResetScoreBuffer clears it, Reset does not.
		wcc.scoreThisRound += val;

		if (wcc.pingScoreDelegate != null)
			wcc.pingScoreDelegate();

		wcc.UpdateScore();

		return val;
	}

	public static void ResetScoreBuffer()
	{
		if (wcc == null)
			return;

		wcc.currScoreBuffer = 0;
		wcc.scoreThisRound = 0;
	}

	public static void ApplyScoreBuffer(bool multiplierTimes = false)
	{
		if (wcc == null)
			return;
		
		// Passing true applies the current multiplier at release, on top of any multiplier
		// PingScore already used.
		if (multiplierTimes)
			wcc.currScore += Mathf.CeilToInt(wcc.currScoreBuffer * wcc.currScoreMultiplier);
		else
			wcc.currScore += wcc.currScoreBuffer;
		wcc.currScore = Mathf.Max(0, wcc.currScore);
		
		if (wcc.currScore >= wcc.targetScore)
			wcc.hasWon = true;
		
		// The buffer empties but scoreThisRound is kept.
		wcc.currScoreBuffer = 0;
		
		wcc.UpdateScore();
	}

	public static void PingScoreDisp(int val = 1)
	{
		if (wcc == null)
			return;

		wcc.currScoreDisp += val;
		if (wcc.pingScoreDispDelegate != null)
			wcc.pingScoreDispDelegate();

		wcc.UpdateScore();
	}

	public static float Multiplier()
	{
		if (wcc == null)
			return 1f;
		return wcc.currScoreMultiplier;
	}

	public static int GetScoreLeft()
	{
		if (wcc == null)
			return 0;
		// Goes negative once currScore passes the target.
		return wcc.targetScore - wcc.currScore;
	}
	
	public static int CurrScoreBuffer()
	{
		if (wcc == null)
			return 0;
		return wcc.currScoreBuffer;
	}
	
	public static int CurrScore()
	{
		if (wcc == null)
			return 0;
		return wcc.currScore;
	}

	public static int CurrScoreDisp()
	{
		if (wcc == null)
			return 0;
		return wcc.currScoreDisp;
	}

	public static int ScoreThisRound()
	{
		if (wcc == null)
			return 0;
		return wcc.scoreThisRound;
	}

	public static float GetWinFrac()
	{
		if (wcc == null)
			return 0f;
		
		// Example: 75 of 150 gives 0.5; scores beyond the target cap at 1.
		return Mathf.Min(1f * wcc.currScore / wcc.targetScore, 1f);
	}

	public static float GetWinFracDisp()
	{
		if (wcc == null)
			return 0f;
		
		return Mathf.Min(1f * wcc.currScoreDisp / wcc.targetScore, 1f);
	}

	public void UpdateScore()
	{
		if (scoreText == null)
			return;

		// Integer division shows whole hundreds of currScore, so 250 reads 2; the display score is
		// not shown here.
		scoreText.text = (currScore / 100).ToString();
	}
	
	private void OnDestroy()
	{
		if (wcc == this)
			wcc = null;
	}
	
	private void Awake()
	{
		wcc = this;
	}
}
