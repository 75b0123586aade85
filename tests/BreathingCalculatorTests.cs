/*
 * Checks that a calibrated inhale is written through a prefs file and read back on the next boot,
 * and that BPM and inhale convert both ways.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BreathingCalculatorTests {
	[Fact]
	public void ACalibrationDrivesTheInhaleAndReachesTheNextBoot() {
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "{}");
		// PLAYERPREFS_FILE points prefs at a temp file that starts as an empty JSON object; the
		// finally block clears the variable and deletes the file.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		try {
			Player first = new Player();
			BreathingCalculator.SetCalibratedTime(4.5f);
			Assert.Equal(4.5f, BreathingCalculator.GetInhaleDuration());
			Assert.Equal(4.5f, BreathingCalculator.GetCalibratedInhale());
			first.Quit();

			// The 1 s set after Quit is not what the next boot reads: Start loads 4.5 back from
			// the file.
			BreathingCalculator.SetCalibratedTime(1f);
			Player next = new Player();
			next.Start();
			next.Run(0.1f);
			Assert.Equal(4.5f, BreathingCalculator.GetInhaleDuration());
		} finally {
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
			File.Delete(file);
		}
	}

	[Fact]
	public void BpmIsSixtyOverTheCycleAndSetBpmIsItsInverse() {
		new Player();
		BreathingCalculator.SetCalibratedTime(3f);
		// Worked: a 6 BPM rate from a 3 s inhale means a 10 s cycle, 10/3 of the inhale. SetBPM(5)
		// gives a 12 s cycle and so a 12 × 3/10 = 3.6 s inhale.
		Assert.Equal(6f, BreathingCalculator.GetBPM(), 3);
		BreathingCalculator.SetBPM(5f);
		Assert.Equal(3.6f, BreathingCalculator.GetInhaleDuration(), 3);
		Assert.Equal(5f, BreathingCalculator.GetBPM(), 3);
	}
}
