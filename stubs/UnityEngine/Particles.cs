// Stand-in for Unity's ParticleSystem (UnityEngine): keeps playing state and an emitted count only; nothing is drawn.
namespace UnityEngine {

public class ParticleSystem : Component {
	bool playing;
	internal int emitted;
	public bool isPlaying { get { return playing; } }
	public void Play() { playing = true; }
	public void Stop() { playing = false; }
	public void Emit(int count) { emitted += count; }
}

}
