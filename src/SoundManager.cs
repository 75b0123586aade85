/*
 * Plays game audio by string id from a lazily built static table of SoundGO prefabs. Per-instance
 * effects run on the last awakened instance: coin sounds that step through a sequence when
 * collected in quick succession, and inhale/exhale clips faded in and out on one AudioSource.
 * Static helpers reach that instance through soundManager, which Awake sets and OnDestroy clears.
 * Update drives two independent delegates, one for the coin timer and one for the breath fade, so
 * both can run in the same frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	
	protected static SoundManager soundManager;
	/// <summary>
	/// Shared across scenes and built once by InitAudioDict; whichever static helper runs first
	/// fills it.
	/// </summary>
	private static Dictionary<string, SoundGO> audioDict;
	
	public AudioSource inhaleExhaleSource;
	
	public SoundGO coinBig;
	public SoundGO[] coinSounds;
	public SoundGO[] preloadSounds;
	
	/// <summary>
	/// Per-instance lookup built in Awake from the inspector arrays; TryPlaySound reads only this
	/// table, not audioDict.
	/// </summary>
	protected Dictionary<string, SoundGO> loadedAudioDict;
	
	protected float timer;
	protected float easeTimer, easeTimeStart;
	protected float easeVolume;
	
	/// <summary>
	/// Seconds after a coin sound during which the next coin advances to the following clip in
	/// coinSounds instead of restarting at the first.
	/// </summary>
	protected static float coinTimer = 2.0f;
	protected int currCoinSound = 0;
	
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected GlobalSettings.DelegateVoid updateBreathSounds = null;
	
	public static SoundGO GetAudioEntry (string id) {
		
		if (audioDict == null) {
			InitAudioDict();
		}
		
		SoundGO sgo = null;
		// An unknown id logs an error and returns null, which callers treat as nothing to play.
		if (!audioDict.TryGetValue(id, out sgo)) {
			Debug.LogError("Invalid audio ID :" + id);	
		}
		
		
		return sgo;
		
	}
	
	public static void PlayMe (AudioSource audioSource, string id) {
		
		if (audioDict == null) {
			InitAudioDict();	
		}
		
		
		if (id == string.Empty) {
			return;	
		}
		
		
		SoundGO sgo = GetAudioEntry(id);
		if (sgo == null || sgo.audioClip == null) {
			return;	
		}
		audioSource.PlayOneShot(sgo.audioClip, sgo.volume);
		
		
	}	
	
	public static void PlayAudio (string id) {
		PlayAudioAtPoint(id, Vector3.zero);
	}
	
	
	
	public static void PlayAudioAtPoint (string id, Vector3 pos) {
		
		if (audioDict == null) {
			InitAudioDict();	
		}
		
		
		if (id == string.Empty) {
			return;	
		}
		
		SoundGO sgo = GetAudioEntry(id);
		if (sgo == null || sgo.audioClip == null) {
			return;	
		}
		
		PlayAudioAtPoint(sgo, pos);
		
	}
	
	public static void PlayAudioAtPoint (SoundGO sgo, Vector3 pos) {
		AudioSource.PlayClipAtPoint(sgo.audioClip, pos, sgo.volume);
	}
	
	public static void PlayCoinSound () {
		if (soundManager != null) {
			soundManager.TryPlayCoinSound();
		}
	}
	
	public static void PlayCoinBig () {
		if (soundManager != null) {
			soundManager.TryPlayCoinBig();
		}
	}
	
	protected static void InitAudioDict () {
		
		if (audioDict != null) {
			//already exists
			return;
		}
		
		if (Debug.isDebugBuild) {
			Debug.Log ("Initializing audio");	
		}
		
		audioDict = new Dictionary<string, SoundGO>();
			
		// Every GameObject under Resources/Prefabs/Sounds is loaded; ones without a SoundGO are
		// skipped with a warning, and for a repeated id the first one loaded is kept.
		GameObject [] sounds = Resources.LoadAll<GameObject>("Prefabs/Sounds");
		SoundGO sgo = null;
		foreach (GameObject go in sounds) {
			sgo = go.GetComponent<SoundGO>();
			if (sgo == null) {
				Debug.LogWarning("sgo is null");	
			}
			else {
				if (!audioDict.ContainsKey(sgo.id)) {
					audioDict.Add(sgo.id, sgo);
				}
				else {
					Debug.LogWarning("Duplicate audio ID : " + sgo.id);
				}
			}
		}
		
		if (Debug.isDebugBuild) {
			Debug.Log(audioDict.Count);
		}
		
	}
	
	
	public bool TryPlaySound (string id, Vector3 pos) {
		
		SoundGO sgo = null;
		loadedAudioDict.TryGetValue(id, out sgo);
		
		if (sgo == null) {
			return false;	
		}
		
		AudioSource.PlayClipAtPoint(sgo.audioClip, pos);
		
		return true;
	}
	
	public bool TryPlayCoinSound () {
		
		// Example with three coin clips: coins picked within two seconds of each other play clips
		// 0, 1, 2, 0, ...; after a gap of two seconds or more the sequence starts again at 0.
		if (timer > 0) {
			currCoinSound++;
			if (coinSounds.Length <= currCoinSound) {
				currCoinSound = 0;	
			}
		}
		else {
			currCoinSound = 0;	
		}
		
		AudioSource.PlayClipAtPoint(
			coinSounds[currCoinSound].audioClip, 
			Vector3.zero,
			coinSounds[currCoinSound].volume
		);
		// Each coin restarts the two-second window and hands the countdown to Update.
		timer = coinTimer;
		
		updateDelegate = UpdateCoinTimer;
		
		return true;
		
	}
	
	public bool TryPlayCoinBig () {
		
		AudioSource.PlayClipAtPoint(
			coinBig.audioClip, 
			Vector3.zero,
			coinBig.volume
		);
		
		
		return true;
		
	}	
	
	protected void UpdateCoinTimer () {
		
		timer -= Time.deltaTime;
		if (timer > 0) {
			return;	
		}
		
		// Window expired: stop counting and reset so the next coin plays the first clip.
		updateDelegate = null;
		currCoinSound = 0;
		
	}
	
	public static void PlayInhale () {
		
		if (soundManager.inhaleExhaleSource == null) {
			return;	
		}
		
		SoundGO sgo = GetAudioEntry("Inhale");
		if (sgo == null) {
			return;	
		}
		
		soundManager.inhaleExhaleSource.clip = sgo.audioClip;
		soundManager.inhaleExhaleSource.Play();
		soundManager.inhaleExhaleSource.volume = 0.0f;
		// Playback starts at volume zero and EaseInBreath raises it to the entry's volume over one
		// second.
		soundManager.EaseInBreath(sgo.volume, 1.0f);
		
	}
	
	public static void StopInhale () {
		
		if (soundManager.inhaleExhaleSource == null) {
			return;	
		}
		
		// Fades from whatever volume the source has now down to zero over one second;
		// UpdateEaseOut then stops the source.
		soundManager.EaseOutBreath(soundManager.inhaleExhaleSource.volume, 1.0f);
		
	}
	
	public static void PlayExhale () {
		
		if (soundManager.inhaleExhaleSource == null) {
			return;	
		}
		
		SoundGO sgo = GetAudioEntry("Exhale");
		if (sgo == null) {
			return;	
		}
		
		soundManager.inhaleExhaleSource.clip = sgo.audioClip;
		soundManager.inhaleExhaleSource.volume = sgo.volume;
		soundManager.inhaleExhaleSource.Play();
		soundManager.inhaleExhaleSource.volume = 0.0f;
		soundManager.EaseInBreath(sgo.volume, 1.0f);
		
	}

	public static void StopExhale () {
		
		if (soundManager.inhaleExhaleSource == null) {
			return;	
		}

		soundManager.EaseOutBreath(soundManager.inhaleExhaleSource.volume, 1.0f);
		
	}	
	
	// Called when script is being destroyed
	void OnDestroy () {
		
		if (soundManager == this) {
			soundManager = null;	
		}
		
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake () {
		
		soundManager = this;
		
		loadedAudioDict = new Dictionary<string, SoundGO>();
		
		if (coinSounds != null) {
			foreach (SoundGO sgo in coinSounds) {
				loadedAudioDict[sgo.id] = sgo;	
			}
		}
		
		if (preloadSounds != null) {
			foreach (SoundGO sgo in preloadSounds) {
				// Indexer assignment overwrites, so a preloadSounds entry replaces a coinSounds
				// entry with the same id.
				loadedAudioDict[sgo.id] = sgo;	
			}
		}
		
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
	
	}
	
	protected void EaseInBreath (float easeTo, float time) {
		
		easeVolume = easeTo;
		easeTimeStart = easeTimer = time;
		
		updateBreathSounds = UpdateEaseIn;
		
	}
	
	protected void EaseOutBreath (float easeTo, float time) {
		
		easeVolume = easeTo;
		easeTimeStart = easeTimer = time;
		
		updateBreathSounds = UpdateEaseOut;
		
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
		
		if (updateDelegate != null) {
			updateDelegate();	
		}
		
		if (updateBreathSounds != null) {
			updateBreathSounds();	
		}
		
	}
	
	protected void UpdateEaseIn () {
		
		easeTimer -= Time.deltaTime;
		if (easeTimer <= 0) {
			updateBreathSounds = null;
			easeTimer = 0f;
		}
		
		// Volume rises linearly from 0 to easeVolume; with easeVolume 0.8 over one second, after
		// 0.25 s easeTimer is 0.75 and volume is 0.8 * 0.25 = 0.2, and clamping easeTimer at 0
		// lands the last frame on easeVolume.
		inhaleExhaleSource.volume = easeVolume * (1.0f - (easeTimer/easeTimeStart));
		
	}
	
	protected void UpdateEaseOut () {
		
		easeTimer -= Time.deltaTime;
		if (easeTimer <= 0) {
			updateBreathSounds = null;
			easeTimer = 0f;
			
			inhaleExhaleSource.Stop();
		}
		
		// Mirror of the ease-in: volume falls linearly from easeVolume to 0 as easeTimer runs out.
		inhaleExhaleSource.volume = easeVolume * (easeTimer/easeTimeStart);
		
	}
	
}
