/*
 * Keeps the player's id, star count and first-run flags in PlayerPrefs. Stars live in a lazily
 * created singleton: each star method calls Init, which builds the instance once and loads the
 * saved count, and every change is written back at once. The user id is cached statically, read
 * from PlayerPrefs or, on the first request, generated, saved and reported to analytics.
 */
using UnityEngine;
using System.Linq;
using System;

public class PlayerMetaData {
	protected static PlayerMetaData pmd;

	public PlayerMetaData() {
		// Init relies on the constructor registering itself as the static instance.
		pmd = this;
		InitData();
	}

	protected int starsNum;
	protected static string pmdPrestring = "pmd_";

	protected static string userId = string.Empty;
	public static string GetUserID() {
		// An empty cache means the id has not been loaded yet this session.
		if (userId == string.Empty) {
			if(!PlayerPrefs.HasKey(pmdPrestring+"UID")) {
				Debug.Log("NEWUSER");
				userId = GenerateUserID();
				PlayerPrefs.SetString(pmdPrestring+"UID", userId);
				SendAnalyticsViewOnStart.CreateUserId(userId);
			} else {
				userId = PlayerPrefs.GetString(pmdPrestring+"UID");
			}
		}
		return userId;
	}


	
	protected static string GenerateUserID() {
		string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		// Fifteen copies of the alphabet each map to one random character from it; Range's upper
		// bound is exclusive, so indices run from 0 to 35.
		return new string(Enumerable.Repeat(alphabet, 15).Select((string letters) => { return letters[UnityEngine.Random.Range(0, letters.Length)];}).ToArray());
	}

	public static void Init() {
		if(pmd != null) {
			return;
		}
		new PlayerMetaData();
	}

	public static bool IsFirstTime() {
		// A missing key counts as a first run. FirstTimeDone then stores 0 and the current app
		// version.
		int isFirstTime = PlayerPrefs.GetInt("IsFirstTime", 1);
		return isFirstTime == 1;
	}

	public static bool VersionMatch() {
		return Application.version == PlayerPrefs.GetString("AppVersion", string.Empty);
	}

	public static bool HasVersionStr() {
		return PlayerPrefs.HasKey("AppVersion");
	}

	public static void FirstTimeDone() {
		PlayerPrefs.SetInt("IsFirstTime", 0);
		PlayerPrefs.SetString("AppVersion", Application.version);
	}

	public static void ResetPlayerPref() {
		// DeleteAll wipes every key, including the player id and stars, and their cached copies go too.
		PlayerPrefs.DeleteAll();
		userId = string.Empty;
		pmd = null;
		NewOpeningController.freshFromLoad = true;
	}

	public static void AddStars(int val) {
		Init();
		pmd.starsNum += val;
		PlayerPrefs.SetInt(pmdPrestring+"starsNum", pmd.starsNum);
	}

	public static int GetStars() {
		Init(); return pmd.starsNum;
	}

	public static bool TrySpendStars(int val) {
		Init();
		// Too few stars returns false without changing the count: with 5 stars, spending 7 leaves
		// 5.
		if(pmd.starsNum < val) {
			return false;
		} else {
			pmd.starsNum -= val;
			PlayerPrefs.SetInt(pmdPrestring+"starsNum", pmd.starsNum);
			return true;
		}
	}

	protected void InitData() {
		starsNum = PlayerPrefs.GetInt(pmdPrestring + "starsNum", 0);
	}
}
