/*
 * Starts the game once, when an object tagged Ship enters its trigger. It calls
 * GameStarter.StartScroll, fades out its images and tells a StarterArrow on the ship where the hit
 * happened. DisableAll and FadeOutAll let other code hide the same images.
 */
using UnityEngine;

public class PlayPickup : MonoBehaviour {

	public FadeMeInOut fmio;
	public FadeMeInOut fmioOuter;
	public GameStarter gs;
	public FadeMeInOut[] allFMIO;

	protected bool done = false;

	public void DisableAll () {
		if (fmio != null) {
			fmio.gameObject.SetActive (false);
		}
		if (fmioOuter != null) {
			fmioOuter.gameObject.SetActive (false);
		}
		if(allFMIO != null) {
			foreach(FadeMeInOut f in allFMIO) {
				f.gameObject.SetActive (false);
			}
		}
	}
	public void FadeOutAll (float time = 0.5f) {
		if (fmio != null) {
			fmio.FadeOut (time);
		}
		if (fmioOuter != null) {
			fmioOuter.FadeOut (time);
		}
		if(allFMIO != null) {
			foreach(FadeMeInOut f in allFMIO) {
				f.FadeOut (time);
			}
		}
	}
	
	protected void OnTriggerEnter2D (Collider2D other) {
		// The done flag keeps later contacts from starting the scroll again.
		if (done || other.tag != "Ship") {
			return;
		}
		done = true;
		gs.StartScroll ();
		fmio.FadeOut (0.5f);
		fmioOuter.FadeOut (0.5f);
		StarterArrow sa = other.GetComponent<StarterArrow>();
		if(sa != null) {
			sa.HitStart(transform.position);
		}
		if(allFMIO != null) {
			foreach(FadeMeInOut f in allFMIO) {
				f.FadeOut (0.5f);
			}
		}
	}
}
