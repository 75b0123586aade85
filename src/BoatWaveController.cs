using UnityEngine;

/// <summary>
/// The boat's wake. Boat360Sprites turns it to face away from the boat's heading.
/// </summary>
public class BoatWaveController : MonoBehaviour {
}
