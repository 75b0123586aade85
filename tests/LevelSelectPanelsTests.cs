/*
 * Runs the level-select scene under scripted input to check its GAD-7 card (scoring, mood bands,
 * the fourteen-day lockout, stored answers and score history) and its feedback and mailing-list
 * cards. LevelSelect builds one script that first flicks to a card and then plays the test's own
 * steps, and it seeds PlayerPrefs before the scene starts. Answers adds toggle-then-submit pairs.
 * Gad7 runs frames until the questionnaire exists. The tests then read PlayerPrefs, the dialog
 * bubble and the engine log, which the constructor captures and Dispose hands back to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static System.FormattableString;

public class LevelSelectPanelsTests : IDisposable {
	/// <summary>
	/// xUnit builds a new instance per test, so each test reads only its own output.
	/// </summary>
	readonly List<string> log = new List<string>();

	public LevelSelectPanelsTests() { Engine.Output = log.Add; }
	public void Dispose() { Engine.Output = Console.WriteLine; }

	/// <summary>The level select, scrolled n cards to the left from "Level 1" (2: the feedback card, 4: the GAD-7 card) by t = 3.5.</summary>
	static Player LevelSelect(int n, string input, params string[] prefs) {
		// Each flick presses at x 540, drags 200 pixels right 0.05 s later and releases at 0.1 s,
		// one flick every half second from 1.5 s, so n = 4 ends with a release at 3.1 s. Invariant
		// keeps a dot as the decimal separator on any culture.
		string flicks = string.Concat(Enumerable.Range(0, n).Select(i => Invariant($"{1.5 + i * 0.5} press 540 960; {1.55 + i * 0.5} move 740 960; {1.6 + i * 0.5} release; ")));
		Player player = new Player(flicks + input);
		// Preferences come as key, value pairs and are set before Start so the scene reads them on
		// load; an odd count throws at prefs[i + 1].
		for (int i = 0; i < prefs.Length; i += 2) PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
		player.Start("LevelSelect");
		return player;
	}

	/// <summary>From time t, each page half a second: the toggle, then the page's Next button.</summary>
	static string Answers(float t, params string[] toggles) {
		// For t = 6 this gives "6 toggle Several days; 6.1 call SurveyEntry.Submit; ", and the
		// next page follows at 6.5.
		return string.Concat(toggles.Select((a, i) => Invariant($"{t + i * 0.5f} toggle {a}; {t + i * 0.5f + 0.1f} call SurveyEntry.Submit; ")));
	}

	/// <summary>
	/// File-time ticks of the moment that many days ago; Days(13.9) lies inside the fourteen-day
	/// window and Days(14.01) just outside it.
	/// </summary>
	static string Days(double days) { return DateTime.UtcNow.AddDays(-days).ToFileTimeUtc().ToString(); }

	/// <summary>The GAD-7 card's questionnaire, once started (in the first frames its card is still active).</summary>
	static GAD7Questionairre Gad7(Player player) {
		GAD7Questionairre q = null;
		// At most ten frames are run; if the questionnaire never appears, the helper returns null.
		for (int i = 0; i < 10 && q == null; i++) { player.Run(Player.FrameTime); q = UnityEngine.Object.FindObjectOfType<GAD7Questionairre>(); }
		player.Run(Player.FrameTime);
		return q;
	}
	static string Bubble(GAD7Questionairre q) { return q.dialogBubble.text.text; }

	/// <summary>
	/// Play is pressed at 5 s, after the last flick of LevelSelect(4, ...) ends at 3.1 s.
	/// </summary>
	const string Gad7Start = "5 call LevelSelectController.OnBtnPlay; ";
	static readonly string[] Gad7Score0 = { "Not at all", "Not at all", "Not at all", "Not at all", "Not at all", "Not at all", "Not at all", "Very difficult" };

	[Fact]
	public void TheGad7CheckScoresSevenAnswersShowsTheMoodStoresTheScoreAndKeepsTheAnswersCachedWhileTheServerIsDown() {
		// The bare submit at 5.5 s hits the first page with nothing ticked; the eight answers then
		// run from 6 s to 9.6 s.
		Player player = LevelSelect(4, Gad7Start + "5.5 call SurveyEntry.Submit; " + Answers(6f, "Several days", "More than half the days", "Nearly every day",
			"Several days", "More than half the days", "Several days", "Nearly every day", "Extremely difficult"));
		GAD7Questionairre q = Gad7(player);
		// Scored 1, 2, 3, 1, 2, 1 and 3, as the stored first answer "1" bears out, the seven
		// frequency answers sum to 13, inside the Tense band of 11 to 15. The eighth answer, on
		// difficulty, adds nothing.
		player.Run(11f);
		Assert.Equal("You seem tense.", Bubble(q));
		Assert.Equal("Tense", q.claude.GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(q.rainFX.activeSelf || q.sunFX.activeSelf);
		Assert.Equal(13, PlayerPrefs.GetInt("PrevGAD7"));
		Assert.Matches(@"^13,[^|]+\|$", PlayerPrefs.GetString("AllPrevGad7"));
		Assert.True(PlayerPrefs.HasKey("PrevGad7Time"));
		// the page given unanswered did not advance: the first answer is the first question's
		Assert.Equal(new[] { "Feeling nervous, anxious or on edge", "1", "totalscore", "13", "user_id" },
			new[] { PlayerPrefs.GetString("GAD7Q_0"), PlayerPrefs.GetString("GAD7A_0"), PlayerPrefs.GetString("GAD7Q_8"), PlayerPrefs.GetString("GAD7A_8"), PlayerPrefs.GetString("GAD7Q_9") });
		// Caching leaves the entries in GAD7Q_n and GAD7A_n: 0 to 7 hold the pages, 8 the total
		// and 9 the user id.
		Assert.Contains(log, l => l.EndsWith("No connection, caching it"));
		Assert.False(q.gameObject.activeSelf);
	}

	[Fact]
	public void WithinFourteenDaysThePreviousScoresMoodShowsByItsBandAndANewCheckIsRefused() {
		// Scores sit on both sides of each band edge (4|5, 10|11 and 15|16), each with its sprite
		// and bubble.
		foreach (var band in new[] { (4, "Great", "You're feeling great!"), (5, "Good", "You're feeling good."), (10, "Good", "You're feeling good."),
				(11, "Tense", "You seem tense."), (15, "Tense", "You seem tense."), (16, "Anxious", "You seem anxious.") }) {
			Player player = LevelSelect(4, Gad7Start, "PrevGad7Time", Days(13.9));
			// Set after Start but before any frame runs, so the questionnaire still reads it when
			// play opens it at 5 s.
			PlayerPrefs.SetInt("PrevGAD7", band.Item1);
			GAD7Questionairre q = Gad7(player);
			Assert.Equal(band.Item3, Bubble(q));
			Assert.Equal(band.Item2, q.claude.GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal(band.Item1 < 5, q.sunFX.activeSelf);
			Assert.Equal(band.Item1 >= 16, q.rainFX.activeSelf);
			if (band.Item1 < 16) continue;
			// Only score 16 goes on: 5.5 s later the bubble shows the come-back message and the
			// first page stays hidden.
			player.Run(5.5f);
			Assert.Equal("Come back in 2 weeks to try again!", Bubble(q));
			Assert.False(q.surveyPages[0].activeSelf);
		}
	}

	[Fact]
	public void ACheckFourteenDaysOnComparesWithThePreviousScoreAndAddsToTheHistory() {
		// Eight zero-score answers run from 5.5 s to 9.1 s; the tap at 10 s moves on from the mood
		// to the comparison.
		Player player = LevelSelect(4, Gad7Start + Answers(5.5f, Gad7Score0) + "10 tap 540 960", "PrevGad7Time", Days(14.01), "AllPrevGad7", "12,1/1/2025 10:00:00 AM|");
		PlayerPrefs.SetInt("PrevGAD7", 12);
		GAD7Questionairre q = Gad7(player);
		// 9.7 s stops before the tap, while the mood for a score of 0, Great, is showing.
		player.Run(9.7f);
		Assert.Equal("You're feeling great!", Bubble(q));
		Assert.Equal("Great", q.claude.GetComponent<SpriteRenderer>().sprite.name);
		player.Run(0.5f);
		Assert.Equal("You're improving!\nWell done!", Bubble(q));
		Assert.Equal(0, PlayerPrefs.GetInt("PrevGAD7"));
		Assert.Matches(@"^12,1/1/2025 10:00:00 AM\|0,[^|]+\|$", PlayerPrefs.GetString("AllPrevGad7"));
		// The stored time was renewed within the last 0.01 days, which is 14.4 minutes.
		Assert.True(long.Parse(PlayerPrefs.GetString("PrevGad7Time")) > long.Parse(Days(0.01)));
	}

	[Fact]
	public void ACheckClosedHalfwayStartsAfreshAndItsResultsStayUntilTappedOn() {
		// Three answers are given, close is pressed at 7.5 s and the check reopens at 9 s. A full
		// zero-score run goes from 9.5 s to 13.1 s, and the tap comes at 15 s.
		Player player = LevelSelect(4, Gad7Start + Answers(5.5f, "Nearly every day", "Nearly every day", "Nearly every day") + "7.5 call GAD7Questionairre.OnCloseButton; 9 call LevelSelectController.OnBtnPlay; "
			+ Answers(9.5f, Gad7Score0) + "15 tap 540 960", "PrevGad7Time", Days(14.01), "AllPrevGad7", "12,1/1/2025 10:00:00 AM|");
		PlayerPrefs.SetInt("PrevGAD7", 12);
		GAD7Questionairre q = Gad7(player);
		player.Run(14.7f);
		Assert.Equal("You're feeling great!", Bubble(q));
		player.Run(6f);
		Assert.Equal("You're improving!\nWell done!", Bubble(q));
		Assert.Equal(0, PlayerPrefs.GetInt("PrevGAD7"));
		// The first answer is the second run's 0, not the "Nearly every day" given before closing.
		Assert.Equal(new[] { "Feeling nervous, anxious or on edge", "0", "totalscore", "0" },
			new[] { PlayerPrefs.GetString("GAD7Q_0"), PlayerPrefs.GetString("GAD7A_0"), PlayerPrefs.GetString("GAD7Q_8"), PlayerPrefs.GetString("GAD7A_8") });
		// Nothing is stored past index 9, so the abandoned answers were not appended.
		Assert.False(PlayerPrefs.HasKey("GAD7Q_10"));
	}

	[Fact]
	public void TheFeedbackSurveyJoinsTheTicksKeepsTheFreeTextMarksItDoneAndTheCardGoes() {
		// n = 2 lands on the feedback card. Page 0 gets Yes at 4.4 s and No at 4.5 s, and page 1
		// gets the text typed at 5.4 s. Five yes/no pages follow from 6 s, and page 7 gets the
		// address typed at 8.9 s.
		Player player = LevelSelect(2, "4 call FeedbackMenu.OnFeedback; 4.2 call SurveyStuffAndMailchimp.LinkToOnlineSurvey; 4.4 toggle Yes; " + Answers(4.5f, "No") + "5.4 type Calmer; 5.5 call SurveyEntry.Submit; "
			+ Answers(6f, "No", "Yes", "Yes", "Yes", "Yes") + "8.9 type me@example.com; 9 call SurveyEntry.Submit");
		player.Run(11f);
		Assert.Equal(new[] { "Yes|No", "Calmer", "No", "me@example.com" }, new[] { "0", "1", "2", "7" }.Select(i => PlayerPrefs.GetString("FeedbackA_" + i)));
		Assert.Equal(new[] { "Question 1", "Email" }, new[] { PlayerPrefs.GetString("FeedbackQ_0"), PlayerPrefs.GetString("FeedbackQ_7") });
		Assert.Equal(1, PlayerPrefs.GetInt("FeedbackDone"));
		Assert.Contains(log, l => l.EndsWith("OpenURL: https://www.surveymonkey.com/s/Flowy"));
		LevelSelectController lsc = UnityEngine.Object.FindObjectOfType<LevelSelectController>();
		// One fewer than the thirteen cards the scene opens with: the feedback card is gone, and
		// after a restart it stays out.
		Assert.Equal(12, lsc.GetComponentsInChildren<LevelPrefabController>(true).Length);
		player.Start("LevelSelect");
		player.Run(1f);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectOfType<LevelSelectController>().GetComponentsInChildren<LevelPrefabController>(true), c => c.name == "Feedback(Clone)");
	}

	[Fact]
	public void TheMailingListRefusesABadAddressSubscribesAGoodOneAndKnowsItTheSecondTime() {
		// Subscribed addresses go to this temporary file, which the environment variable names.
		string list = Path.GetTempFileName();
		Environment.SetEnvironmentVariable("MAILCHIMP_FILE", list);
		// Both the empty form at 4.5 s and "bob" at 5.1 s are refused, and Escape at 5.5 s closes
		// the form. The valid address goes in at 7.6 s and again at 9.6 s.
		Player player = LevelSelect(2, "4 call FeedbackMenu.OnMailingList; 4.5 call MailingListForm.OnBtnYes; 5 type bob; 5.1 call MailingListForm.OnBtnYes; 5.5 key Escape; "
			+ "7 call FeedbackMenu.OnMailingList; 7.5 type bob@example.com; 7.6 call MailingListForm.OnBtnYes; 9 call FeedbackMenu.OnMailingList; 9.5 type bob@example.com; 9.6 call MailingListForm.OnBtnYes");
		player.Run(6.5f);
		Assert.Equal(2, log.Count(l => l.EndsWith("did you fill out the form correctly?")));
		Assert.False(PlayerPrefs.HasKey("mailingListRegistered"));
		Assert.False(MailingListForm.S_ShowingForm());
		// Run times add up: this check falls at 8.5 s and the next at 10.5 s.
		player.Run(2f);
		Assert.Equal("bob@example.com", File.ReadAllText(list).Trim());
		Assert.Equal(new[] { 1, 0 }, new[] { PlayerPrefs.GetInt("mailingListRegistered"), PlayerPrefs.GetInt("mailingListRegistered_goterror") });
		player.Run(2f);
		Assert.EndsWith("According to our records, you're already registered. Also, You Rock!", log.Last());
		File.Delete(list);
	}
}
