using System;
using UnityEngine;

public class SpriteRandomer : MonoBehaviour {
	
	public SpriteRenderer[] srs;
	public Sprite[] sprites; 
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
	
		if (srs == null || sprites == null || sprites.Length == 0) {
			return;	
		}
		
		for (int i = 0; i < srs.Length; i++) {
			
			SpriteRenderer sr = srs[i];
			// The int Range excludes its max, so any index from 0 to Length-1 can come up;
			// renderers pick independently and may repeat.
			sr.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
			
		}
		
		
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
	
	}
	
}
