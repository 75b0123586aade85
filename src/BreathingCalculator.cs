using UnityEngine;

/// <summary>
/// The player's breath timing. The calibrated inhale drives every phase timer (hold and drop are
/// fractions of it), and is stored under "calibratedInhaleTime" so the next boot reads it back.
/// One breath cycle is taken as 3.3333 inhales, so a 3 s inhale is 6 breaths per minute.
/// </summary>
public static class BreathingCalculator {
	public const float cycleFactorDef = 3.3333f;

	static float calibratedInhale = 3f;
	static float breathStrengthTotal = 0f;
	static int breathStrengthCount = 0;

	public static float GetInhaleDuration() {
		return calibratedInhale;
	}

	public static float GetCalibratedInhale() {
		return calibratedInhale;
	}

	public static void SetCalibratedTime(float seconds) {
		calibratedInhale = seconds;
		PlayerPrefs.SetFloat("calibratedInhaleTime", seconds);
	}

	public static float GetBPM(float cycleFactor = cycleFactorDef) {
		return 60f / (calibratedInhale * cycleFactor);
	}

	public static void SetBPM(float bpm) {
		SetCalibratedTime(60f / (bpm * cycleFactorDef));
	}

	/// <summary>
	/// Records one breath: how long it was held against the inhale it aimed for (1 = on target).
	/// </summary>
	public static void AddBreathStrength(float ratio) {
		breathStrengthTotal += ratio;
		breathStrengthCount++;
	}

	/// <summary>
	/// Forgets the recorded breaths; the calibration stays.
	/// </summary>
	public static void Reset() {
		breathStrengthTotal = 0f;
		breathStrengthCount = 0;
	}
}
