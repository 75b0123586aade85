/*
 * Builds a text report of past play time grouped by UTC calendar day, plus the lifetime breath
 * count, and shows it in a dialog bubble on Start when one is assigned. Past sessions are fetched
 * from SessionDataManager once and cached in a static field.
 */
using UnityEngine;

public class SessionDataProccess : MonoBehaviour 
{
	public DialogBubbleController dbc;
	/// <summary>
	/// Cached for the whole run, so sessions saved after the first call do not appear in later
	/// reports.
	/// </summary>
	protected static SessionDataManager.SessionEntry[] prevSessions = null;
	
	public static string GetMinutesPlayedPerDay()
	{
		if(prevSessions == null)
			prevSessions = SessionDataManager.GetSessionList();
		
		string str = "Session Data\n\n";
		
		System.DateTime currDateTime = System.DateTime.MinValue;
		System.DateTime dateTime = System.DateTime.MinValue;
		
		long secondsPerDay = 0;
		
		string stringPerDay = string.Empty;
		// Days are detected by comparing each session with the previous one, so grouping follows
		// stored order; a change of date flushes the previous day's total and its per-session
		// lines.
		for(int i = 0; i < prevSessions.Length; i++)
		{
			currDateTime = System.DateTime.FromFileTimeUtc(prevSessions[i].startTime);
			if(dateTime == System.DateTime.MinValue)
				dateTime = currDateTime.Date;
			
			if(currDateTime.Date != dateTime.Date)//it's a new day!
			{
				// A day total of 125 seconds prints as 2minutes 5seconds.
				str += dateTime.ToShortDateString() + " played " + string.Format("{0:D}minutes {1:D}seconds.\n", secondsPerDay / 60, secondsPerDay % 60);
				
				str += stringPerDay + "\n";
				secondsPerDay = 0;
				dateTime = currDateTime.Date;
				stringPerDay = string.Empty;
			}
			
			stringPerDay += currDateTime.ToShortTimeString() + " played " + string.Format("{0:D}minutes {1:D}seconds.\n", prevSessions[i].secondsPlayed / 60, prevSessions[i].secondsPlayed % 60);
			
			secondsPerDay += prevSessions[i].secondsPlayed;
		}
		
		// MinValue here means no sessions were stored, so no day block is printed.
		if(dateTime != System.DateTime.MinValue)
		{
			str += dateTime.ToShortDateString() + " played " + string.Format("{0:D}minutes {1:D}seconds.\n", secondsPerDay / 60, secondsPerDay % 60);
			str += stringPerDay + "\n";
		}
		
		// Counts only games already closed by MarkGameEnd.
		str += "Current session  played " + SessionDataManager.GetCurrSession().secondsPlayed + " seconds.";
		
		return str;
	}
	
	public static string GetLifetimeData()
	{
		SessionDataManager.LifetimeData lifetime = SessionDataManager.GetLifetimeData();
		
		
		string str = string.Empty;
		
		str = "Lifetime Data\n\n";
		
		str += "Breaths Taken: " + lifetime.breathsTaken;
		
		return str;
	}
	
	void Start()
	{
		if(dbc != null)
			dbc.ShowText(GetMinutesPlayedPerDay() + "\n\n" + GetLifetimeData());
	}
}
