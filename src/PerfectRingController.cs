using UnityEngine;

/// <summary>
/// Rates the timing of a breath for the feedback rings.
/// </summary>
public class PerfectRingController : MonoBehaviour {
	/// <summary>
	/// Rates how far a release was from its target, in seconds, early or late alike: 0 perfect
	/// (under GlobalSettings.b_perfectThreshold), 1 great (under b_greatThreshold), 2 good (under
	/// b_goodThreshold), -1 none. The rating indexes the ring arrays directly.
	/// </summary>
	public static int EvalDoPerfect(float timingError) {
		float err = Mathf.Abs(timingError);
		if (err < GlobalSettings.b_perfectThreshold) {
			return 0;
		}
		if (err < GlobalSettings.b_greatThreshold) {
			return 1;
		}
		if (err < GlobalSettings.b_goodThreshold) {
			return 2;
		}
		return -1;
	}
}
