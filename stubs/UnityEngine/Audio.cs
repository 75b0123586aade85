// Stand-in for Unity's AudioSource (UnityEngine): keeps clip, volume and playing state only; nothing is heard.
namespace UnityEngine {

public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1f;
	bool playing;
	internal AudioClip lastOneShot;

	public bool isPlaying { get { return playing && clip != null; } }
	public void Play() { playing = true; }
	public void Stop() { playing = false; }
	public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {}
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {}
}

}
