using UnityEngine;

namespace LocalisationSystem {
	/// <summary>
	/// Only named by the `using Strings = LocalisationSystem.LocalisedStrings;` aliases; no strings
	/// are localised yet.
	/// </summary>
	public static class LocalisedStrings {
	}
}
