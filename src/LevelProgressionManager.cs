/*
 * Stores each level's high score, rating and unlock flag in PlayerPrefs under keys built from a
 * prefix, the level id and a suffix. Unlock flags are also cached in a static dictionary.
 * IsLevelUnlocked fills it lazily, InitLevelunlocked fills it in bulk, and SetLevelUnlocked writes
 * to both it and PlayerPrefs. TryUnlockLevel pays for an unlock from the PlayerMetaData star
 * balance.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelProgressionManager
{
	/// <summary>
	/// Key example: id "3" with this suffix gives "level_3_Locked"; a stored 1 means unlocked,
	/// while 0 or a missing key means locked.
	/// </summary>
	public const string levelPostLock = "_Locked";
	public const string levelPostHiScore = "_HiScore";
	public const string levelPostRating = "_Rating";

	public static LevelProgressionManager lpm;
	public static Dictionary<string, bool> levelUnlocked;

	public static string levelPrestring = "level_";
	
	public static int GetLevelHiScore(string levelId)
	{
		int hi = PlayerPrefs.GetInt(levelPrestring + levelId + levelPostHiScore, 0);

		return  hi;
	}
	
	// saves hi score info to PlayerPref
	public static void SetLevelHiScore(string levelId, int score)
	{
		PlayerPrefs.SetInt(levelPrestring + levelId + levelPostHiScore, score);
	}

	// retrieves rating
	public static int GetLevelRating(string levelId)
	{
		int rating = PlayerPrefs.GetInt(levelPrestring + levelId + levelPostRating, 0);

		return rating;
	}
	
	// saves rating to PlayerPref
	public static void SetLevelRating(string levelId, int rating)
	{
		PlayerPrefs.SetInt(levelPrestring + levelId + levelPostRating, rating);
	}

	public static bool IsLevelUnlocked(string levelId)
	{
		if(levelUnlocked == null)
		{
			Init();
		}
		// An empty id always counts as unlocked and is never cached.
		if(levelId == string.Empty)
		{
			return true;
		}
		bool unlocked = false;
		// On a cache miss the PlayerPrefs flag is read once and cached, so later reads of this id
		// come from the dictionary rather than PlayerPrefs.
		if(!levelUnlocked.TryGetValue(levelId, out unlocked))
		{
			int unlock = PlayerPrefs.GetInt(levelPrestring + levelId + levelPostLock, 0);
			unlocked = unlock != 0;

			levelUnlocked.Add(levelId, unlocked);
		}

		return unlocked;
	}
	
	public static void SetLevelUnlocked(string levelId, bool unlocked)
	{
		if(levelUnlocked == null)
		{
			Init();
		}
		bool foundVal = unlocked;
		// Skips the write when the cached value already matches; an uncached id is always written
		// to both the cache and PlayerPrefs.
		if(levelUnlocked.TryGetValue(levelId, out foundVal))
		{
			if(foundVal == unlocked)
			{
				// we good, done
				return;
			}
		}

		levelUnlocked[levelId] = unlocked;
		if(unlocked)
		{
			PlayerPrefs.SetInt(levelPrestring + levelId + levelPostLock, 1);
		}
		else
		{
			PlayerPrefs.SetInt(levelPrestring + levelId + levelPostLock, 0);
		}
	}

	public static bool TryUnlockLevel(string levelId, int cost)
	{
		Init();
		bool unlocked = IsLevelUnlocked(levelId);
		if(unlocked)
		{
			return true;
		}

		// If the spend fails, IsLevelUnlocked has already cached the id as locked, so
		// SetLevelUnlocked returns without writing.
		unlocked = PlayerMetaData.TrySpendStars(cost);
		LevelProgressionManager.SetLevelUnlocked(levelId, unlocked);
		if(unlocked)
		{
			SendAnalyticsViewOnStart.SendEvent("Level Select", "Level Unlocked", levelId, true);
		}

		return unlocked;
	}

	public static void Init()
	{
		if(levelUnlocked == null)
		{
			levelUnlocked = new Dictionary<string, bool>();
		}
	}

	public static void InitLevelunlocked(string[] levelIds)
	{
		if(levelIds == null)
		{
			return;
		}
		Init();

		for(int i = 0; i < levelIds.Length; i++)
		{
			if(levelIds[i] == string.Empty)
			{
				continue;
			}
			int unlock = PlayerPrefs.GetInt(levelPrestring + levelIds[i] + levelPostLock, 0);
			bool unlocked = unlock != 0;
			
			levelUnlocked[levelIds[i]] = unlocked;
		}
	}
}
