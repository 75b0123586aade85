/*
 * Tracks play sessions and a lifetime breath count in static state and persists them to
 * PlayerPrefs as MiniJSON text. The current session is created on first use and stamped with a UTC
 * file time. MarkGameStart and MarkGameEnd add whole realtime seconds to it, and every end saves.
 * Saving adds the session id to a comma-separated index key once per run and writes the session
 * JSON under that id. Lifetime data is written to its own key. LoadSessionData rebuilds the list
 * of past sessions from the index, skipping blank or unreadable entries; the component's Start
 * triggers it.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class SessionDataManager : MonoBehaviour 
{
	public const string sessionIdPre = "s_";
	public const string sessionIdListStr = "s_sessionList";
	public const string lifetimeDataSavedId = "s_lifetimeData";
	public const long cullSessionDays = 30;
	
	/// <summary>
	/// Only id, start time and seconds played are serialized; breathes and gamesStarted live in
	/// memory for the current run.
	/// </summary>
	public class SessionEntry
	{
		public string sessionId;
		public long startTime;
		public long secondsPlayed;
		
		public int breathes;
		public int gamesStarted;
		
		protected Dictionary<string, object> jsonDict;
		
		public SessionEntry() { }
		/// <summary>
		/// MiniJSON returns integers as long, hence the long casts. A missing key or wrong type
		/// throws and is caught here, so fields read before the failure keep their values: with
		/// "sp" missing, startTime is set, secondsPlayed stays 0 and sessionId stays null.
		/// </summary>
		public SessionEntry(object jsonObj)
		{
			try
			{
				Dictionary<string, object> dict = jsonObj as Dictionary<string, object>;
				startTime = (long)dict[str_startTime];
				secondsPlayed = (long)dict[str_secondsPlayed];
				sessionId = (string)dict[str_sessionId];
			}
			catch(Exception e)
			{
				if (Debug.isDebugBuild)
					Debug.LogWarning(e.Message);
			}
		}
		
		/// <summary>
		/// Reuses one dictionary per entry and refreshes its keys on every call, so callers share
		/// the returned instance.
		/// </summary>
		public Dictionary<string, object> GetDict()
		{
			if(jsonDict == null)
				jsonDict = new Dictionary<string, object>();
			jsonDict[str_startTime] = startTime;
			jsonDict[str_secondsPlayed] = secondsPlayed;
			jsonDict[str_sessionId] = sessionId;
			return jsonDict;
		}
	}
	
	public const string str_sessionId = "id";
	public const string str_startTime = "st";
	public const string str_secondsPlayed = "sp";
	
	public class LifetimeData
	{
		public const string str_breathsTaken = "bt";
		
		public long breathsTaken = 0;
		
		protected Dictionary<string, object> jsonDict;
		
		/// <summary>
		/// Null input gives a fresh record with breathsTaken at 0.
		/// </summary>
		public LifetimeData(object jsonObj = null)
		{
			if(jsonObj == null)
				return;
			try
			{
				Dictionary<string, object> dict = jsonObj as Dictionary<string, object>;
				breathsTaken = (long)dict[str_breathsTaken];
			}
			catch(Exception e)
			{
				if (Debug.isDebugBuild)
					Debug.LogWarning(e.Message);
			}
		}
		
		public Dictionary<string, object> GetDict()
		{
			if(jsonDict == null)
				jsonDict = new Dictionary<string, object>();
			jsonDict[str_breathsTaken] = breathsTaken;
			return jsonDict;
		}
	}
	
	protected static LifetimeData lifetimeData;
	
	protected static List<SessionEntry> sessionList;
	
	/// <summary>
	/// Empty until the first save this run; after that it is the PlayerPrefs key the current
	/// session is written under.
	/// </summary>
	protected static string latestSession = string.Empty; //keep track of the latest session!
	
	protected static SessionEntry currSession = null;//a class seems better here than an array
	
	/// <summary>
	/// Whole seconds of Time.realtimeSinceStartup; 0 means no game is being timed.
	/// </summary>
	protected static long gameStartTime = 0;//remember the timestamp when we started the game
	
	protected static bool wasPlayingBeforePause = false;//keep track of pausing
	
	/// <summary>
	/// Adds to both the lifetime total and the current session but saves neither; they are
	/// persisted on the next MarkGameEnd. Returns the session count.
	/// </summary>
	public static int PingBreathTaken(int val = 1)
	{
		if(lifetimeData == null)
			LoadLifetimeData();
		lifetimeData.breathsTaken += val;
		
		if(currSession == null)
			InitCurrSession();
		currSession.breathes += val;
		
		return currSession.breathes;
	}
	
	public static int GetSessionBreath()
	{
		if(currSession == null)
			return 0;
		return currSession.breathes;
	}
	public static int PingStartGame()
	{
		if(currSession == null)
			InitCurrSession();
		// Pre-increment returns the new count, so the first call in a session returns 1.
		return ++currSession.gamesStarted;
	}
	
	public static int GetGamesStarted()
	{
		if(currSession == null)
			return 0;
		return currSession.gamesStarted;
	}
	
	public static LifetimeData GetLifetimeData()
	{
		if(lifetimeData == null)
			LoadLifetimeData();
		return lifetimeData;
	}
	
	public static SessionEntry[] GetSessionList()
	{
		if(sessionList == null)
			LoadSessionData();
		// Returns a copy; the list reflects PlayerPrefs at load time, and sessions saved
		// afterwards are not added to it.
		return sessionList.ToArray();
	}
	
	public static SessionEntry GetCurrSession()
	{
		if(currSession == null)
			InitCurrSession();
		return currSession;
	}
	
	public static void MarkGameStart()
	{
		if (currSession == null)
			InitCurrSession();
		
		// An unfinished game is closed first, so its seconds are counted and saved before timing
		// restarts.
		if(gameStartTime != 0)
			MarkGameEnd();
		gameStartTime = (long)Time.realtimeSinceStartup;
	}
	
	public static void MarkGameEnd()
	{
		if(gameStartTime == 0) //no start time, invalid
			return;
		
		if (currSession == null)
			InitCurrSession();
		// A start at 100 s and an end at 175 s adds 75 seconds.
		currSession.secondsPlayed += (long)Time.realtimeSinceStartup - gameStartTime;
		
		gameStartTime = 0;
		
		SaveSessionData();
	}
	
	public static void GamePause()
	{
		// Only an active game sets wasPlayingBeforePause, so GameUnPause resumes timing only in
		// that case.
		if(gameStartTime == 0) //already done??? nothing to do
			return;
		
		MarkGameEnd();
		
		wasPlayingBeforePause = true;
	}
	
	public static void GameUnPause()
	{
		if(!wasPlayingBeforePause) //we weren't actually playing
			return;
		
		//otherwise it should be counting
		wasPlayingBeforePause = false;
		MarkGameStart();
	}
	
	public static long GetTime()
	{
		// File time counts 100-nanosecond ticks since 1601 UTC; it serves both as startTime and as
		// the numeric part of the session id.
		return DateTime.UtcNow.ToFileTimeUtc();
	}
	
	protected static void InitCurrSession()
	{
		if(currSession != null) //already done?
			return;
		currSession = new SessionEntry();
		currSession.startTime = GetTime();
		
		currSession.sessionId = sessionIdPre + currSession.startTime.ToString();
	}
	
	protected static void LoadLifetimeData()
	{
		if(lifetimeData != null)
			return;
		
		string json = PlayerPrefs.GetString(lifetimeDataSavedId, string.Empty);
		
		// A missing or empty key leaves lifetime totals at zero; unreadable shapes fall to the
		// constructor's catch.
		if(!string.IsNullOrEmpty(json))
			lifetimeData = new LifetimeData(Json.Deserialize(json));
		else
			lifetimeData = new LifetimeData();
	}
	
	//called to initialize the data for list sessions we have tracked in the past
	protected static void LoadSessionData()
	{
		if(sessionList != null)
			return;
		else
			LoadLifetimeData();
		
		// Assigned before reading, so later calls return early even when nothing was stored.
		sessionList = new List<SessionEntry>();
		
		string savedSessionsStr = PlayerPrefs.GetString(sessionIdListStr, string.Empty);
		
		if(string.IsNullOrEmpty(savedSessionsStr) ) //nothing to init, empty list of sessions
		{
			return;
		}
		
		// The index ends with a comma, so "s_1,s_2," splits into three parts and the empty last
		// one is skipped below.
		string[] sessionIdList = savedSessionsStr.Split(',');
		for(int i = 0; i < sessionIdList.Length; i++)
		{
			if(string.IsNullOrEmpty(sessionIdList[i]))
				continue;
			
			string jsonStr = PlayerPrefs.GetString(sessionIdList[i], string.Empty);
			
			if(string.IsNullOrEmpty(jsonStr))//this is somehow saved empty
			{
				continue;
			}
			
			//keep the try/catch in here in case the file format has become corrupted for whatever reason
			try
			{
				SessionEntry entry = new SessionEntry(Json.Deserialize(jsonStr));
				sessionList.Add(entry);
			}
			catch(Exception e)
			{
				if (Debug.isDebugBuild)
					Debug.LogWarning(e.Message);
			}
		}
		if (Debug.isDebugBuild)
			Debug.Log(sessionList.Count + " sessions loaded");
	}
	
	protected static void SaveSessionData()
	{
		//first update sessions for the player
		if(currSession != null)
		{
			if(string.IsNullOrEmpty(latestSession))
			{
				// The index is appended once per run; later saves only rewrite the JSON under
				// latestSession.
				latestSession = currSession.sessionId;
				
				string savedSessionsStr = PlayerPrefs.GetString(sessionIdListStr, string.Empty);
				
				savedSessionsStr += latestSession + ",";
				
				PlayerPrefs.SetString(sessionIdListStr, savedSessionsStr);
				
			}
			
			string currJson = Json.Serialize(currSession.GetDict());
			
			PlayerPrefs.SetString(latestSession, currJson);
		}
		
		//next save lifetime data for the player
		if(lifetimeData != null)
		{
			PlayerPrefs.SetString(lifetimeDataSavedId, Json.Serialize(lifetimeData.GetDict()));
		}
	}
	
	void Start()
	{
		LoadSessionData();
	}
	
}
