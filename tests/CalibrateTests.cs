/*
 * Drives the Calibrate scene through the tutorial, instructions and calibration holds with
 * scripted presses and calls. Run makes a Player with the script, marks a returning player when
 * asked, sets skipTutorial and starts at Calibrate. Shown reports whether a named object exists
 * and its FadeMeInOut is faded in, and Digits joins the confirm panel's four digit sprite names
 * into a BPM string. AssertConfirmShows checks the stored inhale, that string and which prompt and
 * OK button are shown.
 */
using UnityEngine;
using Xunit;

public class CalibrateTests {
	/// <summary>
	/// Fires the two entry animation events by hand at 0.5 s and 1 s.
	/// </summary>
	const string Enter = "0.5 call CalibrateController.AnimEventOnEnterFadeOut; 1 call CalibrateController.AnimEventDoneEnter; ";

	/// <summary>The confirm panel's OK: its button answers the panel and ends the calibration.</summary>
	static string Ok(float t) { return t + " call CalibrateConfirmUI.OnRespond; " + t + " call CalibrateController.StartEnded"; }

	static Player Run(string input, bool firstTime) {
		Player player = new Player(input);
		if (!firstTime) PlayerPrefs.SetInt("IsFirstTime", 0);
		CalibrateController.skipTutorial = true;
		player.Start("Calibrate");
		return player;
	}

	static bool Shown(string name) {
		GameObject go = GameObject.Find(name);
		// A missing object gives false rather than throwing.
		return go != null && go.GetComponent<FadeMeInOut>().GetIsIn();
	}

	static string Digits() {
		CalibrateConfirmUI ui = Object.FindObjectOfType<CalibrateConfirmUI>();
		// The sprites are named by digit, so the panel reads as a string such as "009.0".
		return ui.hundredSec.GetComponent<SpriteRenderer>().sprite.name + ui.tenSec.GetComponent<SpriteRenderer>().sprite.name
			+ ui.oneSec.GetComponent<SpriteRenderer>().sprite.name + "." + ui.oneTenth.GetComponent<SpriteRenderer>().sprite.name;
	}

	static void AssertConfirmShows(float inhale, string bpm, bool tooSlow) {
		Assert.Equal(inhale, PlayerPrefs.GetFloat("calibratedInhaleTime"), 2);
		Assert.Equal(bpm, Digits());
		// A too-slow result shows overBreathPrompt and the second OK button and hides the first.
		Assert.Equal(tooSlow, Shown("overBreathPrompt"));
		Assert.Equal(tooSlow, Shown("btnOK2"));
		Assert.Equal(!tooSlow, Shown("btnOK"));
	}

	[Fact]
	public void AFirstRunBreathesThroughTheTutorialAndInstructionsThenCalibratesAndGoesToSailRepair() {
		// After three tutorial breaths and four instruction pages come three 2 s holds (38 to 40,
		// 45.5 to 47.5, 53 to 55). Their 2 s average gives a 20/3 s cycle and 60 / (20/3) = 9.0
		// BPM.
		Player player = Run(Enter + "2 press 540 960; 4.5 release; 9.5 press 540 960; 12 release; 18.5 press 540 960; 21 release; "
			+ "27.5 call TutorialBController.BtnPressInstruction; 28.5 call InstructionsController.NextPage; 32 call InstructionsController.NextPage; "
			+ "33 call InstructionsController.NextPage; 36 call InstructionsController.NextPage; "
			+ "38 press 540 960; 40 release; 45.5 press 540 960; 47.5 release; 53 press 540 960; 55 release; " + Ok(61), true);
		player.Run(1.6f);
		Assert.True(Shown("holdAndBreath1"));
		Assert.False(Object.FindObjectOfType<CalibrateController>().canInteract);
		player.Run(25.5f);
		Assert.NotNull(GameObject.Find("tutorialUI"));
		player.Run(1.5f);
		Assert.True(GameObject.Find("inhaleBreath").GetComponent<Animator>().GetBool("Play"));
		// The lungs faded in with the first page and stay shown as the pages turn.
		Assert.Equal(1f, GameObject.Find("LungsInner").GetComponent<SpriteRenderer>().color.a);
		player.Run(8f);
		Assert.Null(GameObject.Find("Instructions"));
		Assert.True(Object.FindObjectOfType<CalibrateController>().canInteract);
		Assert.True(Shown("PopupBreath1"));
		player.Run(24f);
		// Asserts at 60.6 s, after the last hold and before OK at 61 s.
		AssertConfirmShows(2f, "009.0", false);
		player.Run(3.5f);
		// A first-timer goes on to SailRepair after OK.
		Assert.Equal("SailRepair", Application.loadedLevelName);
	}

	[Fact]
	public void ASkippedTutorialCalibratesThreeHoldsShowsTheSlowPromptAndGoesToLevelSelect() {
		// Holds of 3, 3.5 and 4 s average 3.5 s: a 35/3 s cycle, so 60 / (35/3) ≈ 5.14, shown as
		// 005.1 and rated too slow.
		Player player = Run(Enter + "2 press 540 960; 5 release; 13 press 540 960; 16.5 release; 25.5 press 540 960; 29.5 release; " + Ok(40), false);
		player.Run(1.8f);
		Assert.False(Shown("holdAndBreath1"));
		Assert.True(Shown("PopupBreath1"));
		player.Run(10.8f);
		Assert.True(Shown("PopupBreath2"));
		Assert.False(Shown("PopupBreath1"));
		player.Run(26.9f);
		AssertConfirmShows(3.5f, "005.1", true);
		Assert.Equal(0.587f + 1.22f, Object.FindObjectOfType<CalibrateConfirmUI>().transform.position.y, 3);
		player.Run(3.5f);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
	}

	[Fact]
	public void TheStoredInhaleAveragesTheHoldsSkipsAShortPressAndStartsAfreshOnRecalibrating() {
		// Holds of 3 s, 0.3 s, 4 s and 5 s: the 0.3 s press is skipped, so the stored average goes
		// 3 then (3 + 4 + 5) / 3 = 4, which is 4.5 BPM. Recalibrating at 45.5 s starts a fresh
		// average, so the 2 s hold alone is stored.
		Player player = Run(Enter + "2 press 540 960; 5 release; 13 press 540 960; 13.3 release; 14 press 540 960; 18 release; 28 press 540 960; 33 release; "
			+ "45.5 call CalibrateConfirmUI.OnRespond; 45.5 call CalibrateController.StartCalibrate; 46.5 press 540 960; 48.5 release", false);
		player.Run(13.6f);
		Assert.Equal(3f, PlayerPrefs.GetFloat("calibratedInhaleTime"), 2);
		player.Run(31.4f);
		Assert.Equal(4f, PlayerPrefs.GetFloat("calibratedInhaleTime"), 2);
		Assert.Equal("004.5", Digits());
		player.Run(4f);
		Assert.Equal(2f, PlayerPrefs.GetFloat("calibratedInhaleTime"), 2);
	}
}
