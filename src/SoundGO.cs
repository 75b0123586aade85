using UnityEngine;

/// <summary>
/// One sound prefab in Resources/Prefabs/Sounds: SoundManager looks it up by id and plays the clip
/// at this volume.
/// </summary>
public class SoundGO : MonoBehaviour {
	public string id;
	public AudioClip audioClip;
	public float volume = 1f;
}
