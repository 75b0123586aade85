/*
 * Checks how the boot scene routes a start and which settings it applies. Boot sets the
 * APP_VERSION environment variable, seeds prefs on a new Player before Start, runs one second,
 * clears the variable and returns the scene that was loaded. The assembly attribute turns off
 * parallel test runs, since these tests share environment variables and static game state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests {
	static string Boot(string appVersion, Dictionary<string, object> prefs) {
		System.Environment.SetEnvironmentVariable("APP_VERSION", appVersion);
		Player player = new Player();
		foreach (KeyValuePair<string, object> p in prefs) {
			// Only int and string values are handled; any other type fails the string cast.
			if (p.Value is int) PlayerPrefs.SetInt(p.Key, (int)p.Value); else PlayerPrefs.SetString(p.Key, (string)p.Value);
		}
		player.Start();
		player.Run(1f);
		System.Environment.SetEnvironmentVariable("APP_VERSION", null);
		return Application.loadedLevelName;
	}

	[Fact]
	public void StartRoutesFirstTimersAndSameVersionToPlayAndOthersToTheMessage() {
		Assert.Equal("Level_Infinite", Boot("1.0", new Dictionary<string, object>()));
		Assert.Equal("Level_Infinite", Boot("1.0", new Dictionary<string, object> { { "IsFirstTime", 0 }, { "AppVersion", "1.0" } }));
		// A returning player whose stored AppVersion differs from the running one, or has none
		// stored, is sent to AddMessage.
		Assert.Equal("AddMessage", Boot("1.1", new Dictionary<string, object> { { "IsFirstTime", 0 }, { "AppVersion", "1.0" } }));
		Assert.Equal("AddMessage", Boot("1.0", new Dictionary<string, object> { { "IsFirstTime", 0 } }));
	}

	[Fact]
	public void BootSetsThirtyFpsAndHandsTheStoredCalibrationToTheCalculator() {
		Boot("1.0", new Dictionary<string, object>());
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(3f, BreathingCalculator.GetInhaleDuration());
	}
}
