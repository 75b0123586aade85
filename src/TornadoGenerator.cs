/*
 * Builds a tornado as a chain of TornadoSegment copies, made one per frame by a coroutine. Each
 * segment follows the one before it, and the first follows this object. Scale grows by (1 +
 * scaleProgression) per segment, so 0.3 gives 1.3, 1.69 and 2.197. Each offset is scaled the same
 * way. The Animator's speed follows the global move timescale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TornadoGenerator : MonoBehaviour {
	public GameObject tornadoPrefab;
	public float startOffsetY;
	public int segments = 4;
	public float scaleProgression = 0.3f;
	public bool isBigOne;
	public bool sameParent;

	protected SpriteRenderer sr;
	protected Animator anim;
	// Use this for initialization
	void Start () {
		sr = GetComponent<SpriteRenderer>();
		StartCoroutine(AsyncGenerateSegments());
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if (anim != null) {
			anim.speed = GlobalSettings.moveTimescale;
		}
	}
	
	protected IEnumerator AsyncGenerateSegments() {
		TornadoSegment prevSeg = null;
		float currScale = 1f + scaleProgression;
		Vector3 offset = new Vector3(0f, startOffsetY, -0.01f);
		for (int i = 0; i < segments; ++i) {
			GameObject go = Instantiate(tornadoPrefab) as GameObject;
			TornadoSegment curr = go.GetComponent<TornadoSegment>();
			curr.sameParent = sameParent;
			if (!sameParent) {
				// With no shared parent, the segment matches this object's world scale.
				curr.transform.localScale = transform.lossyScale * currScale;
			}
			else {
				curr.transform.parent = transform.parent;
				curr.transform.localScale = transform.localScale * currScale;
			}
			
			if (i == 0) {
				curr.Init(offset * currScale, gameObject);
			}
			else {
				curr.Init(offset * currScale, prevSeg.gameObject);
			}
			currScale *= (1f + scaleProgression);

			if (isBigOne && i > 3) {
				// On the big tornado, every segment after the fourth is drawn at sorting order
				// 210, which replaces the order copied from its target in Init.
				curr.sr.sortingOrder = 210;
			}
			

			prevSeg = curr;

			// Makes one segment per frame.
			yield return null;
		}

		yield return null;
	}
}
