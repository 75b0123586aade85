/*
 * Makes a sprite follow a target at a fixed offset with some lag, in world space or in the space
 * of a shared parent. The aim point is refreshed only every timerLag seconds, and the segment
 * eases towards it with a minimum step. A leash keeps it within 1.5 times the offset length of the
 * target. It tilts towards the target, copies the target's sprite every frame, and destroys itself
 * once the target is gone, so a chain of segments falls apart from the missing link onward.
 */
using UnityEngine;

public class TornadoSegment : MonoBehaviour {
	public GameObject target;
	public Vector3 offset;
	public float lerpSpeed = 1f;
	public float minSpeed = 0.5f;
	public float timerLag;
	public SpriteRenderer sr;
	public bool sameParent;

	protected float maxRange;
	protected bool destroyMe;

	protected float timer;
	protected Vector3 targetPos;
	protected SpriteRenderer targetSR;

	public void SetOffset(Vector3 off) {
		offset = off;
	}

	public void Init(Vector3 offset, GameObject followTarget) {
		target = followTarget;
		this.offset = offset;

		SpriteRenderer followSR = followTarget.GetComponent<SpriteRenderer>();
		if (followSR == null) {
			followSR = followTarget.GetComponentInChildren<SpriteRenderer>();
		}

		// Init must find a SpriteRenderer on the target or its children, because Update copies its
		// sprite every frame.
		targetSR = followSR;
		if (sr != null && followSR != null) {
			sr.sortingLayerID = followSR.sortingLayerID;
			sr.sortingOrder = followSR.sortingOrder;
		}

		if (sameParent) {
			targetPos = transform.localPosition = followTarget.transform.localPosition + offset;
		}
		else {
			targetPos = transform.position = followTarget.transform.position + offset;
		}

		// The leash length. An offset of length 1 lets the segment trail up to 1.5 units behind.
		maxRange = offset.magnitude * 1.5f;
	}

	// Use this for initialization
	void Awake() {
		if (sr == null) {
			sr = GetComponent<SpriteRenderer>();
		}
	}

	void Start() {

	}

	// Update is called once per frame
	void Update () {
		if (target == null) {
			// destroyMe makes sure Destroy is called only once.
			if (!destroyMe)
				KillMe();
			return;
		}
		if (sameParent) {
			UpdateMovementLocalPos();
		}
		else {
			UpdateMovementGlobalPos();
		}

		timer -= Time.deltaTime * GlobalSettings.moveTimescale;
		if (timer < 0f) {
			// A timerLag of zero refreshes the aim point every frame.
			timer = timerLag;
			if (sameParent) {
				targetPos = target.transform.localPosition + offset;
			}
			else {
				targetPos = target.transform.position + offset;
			}
		}

		// Copying the sprite keeps every segment's animation in step with the head of the chain.
		sr.sprite = targetSR.sprite;
	}

	protected void UpdateMovementLocalPos() {
		
		float distance = Vector3.Distance(transform.localPosition, target.transform.localPosition);

		Vector3 dir = target.transform.localPosition - transform.localPosition;

		Vector3 result = Vector3.Lerp(transform.localPosition, targetPos,
			lerpSpeed * Time.deltaTime * GlobalSettings.moveTimescale);

		// The segment always moves at least 0.1 units per scaled second, so the easing cannot
		// stall just short of the aim point.
		float minDist = 0.1f * Time.deltaTime * GlobalSettings.moveTimescale;

		minDist = Mathf.Max(minDist, Vector3.Distance(result, transform.localPosition));

		result = Vector3.MoveTowards(transform.localPosition, targetPos,
			minDist);

		// Past the leash, the segment is pulled exactly back to maxRange. With maxRange 1.5 and
		// distance 2, it moves 0.5 towards the target.
		if (distance - maxRange > minDist) {
			result = transform.localPosition + dir.normalized * (distance - maxRange);
		}

		// Depth stays at the target's depth plus the offset depth.
		result.z = target.transform.localPosition.z + offset.z;

		transform.localPosition = result;

		Vector3 rot = transform.eulerAngles;
		if (dir.x < 0) {
			// The tilt is 0.2 × the angle between straight down and the direction to the target,
			// with its sign taken from the x direction. A target straight above gives 180 × 0.2 =
			// 36 degrees, and the clamp keeps it within ±45.
			rot.z = -Vector3.Angle(Vector3.down, dir.normalized) * 0.2f;
		}
		else {
			rot.z = Vector3.Angle(Vector3.down, dir.normalized) * 0.2f;
		}

		rot.z = Mathf.Clamp(rot.z, -45, 45f);
		transform.eulerAngles = rot;
	}

	protected void UpdateMovementGlobalPos() {

		float distance = Vector3.Distance(transform.position, target.transform.position);

		Vector3 dir = target.transform.position - transform.position;

		Vector3 result = Vector3.Lerp(transform.position, targetPos,
			lerpSpeed * Time.deltaTime * GlobalSettings.moveTimescale);

		float minDist = 0.1f * Time.deltaTime * GlobalSettings.moveTimescale;

		minDist = Mathf.Max(minDist, Vector3.Distance(result, transform.position));

		result = Vector3.MoveTowards(transform.position, targetPos,
			minDist);

		// Same leash as in local space, measured in world units.
		if (distance - maxRange > minDist) {
			result = transform.position + dir.normalized * (distance - maxRange);
		}

		result.z = target.transform.position.z + offset.z;

		transform.position = result;

		Vector3 rot = transform.eulerAngles;
		if (dir.x < 0) {
			rot.z = -Vector3.Angle(Vector3.down, dir.normalized) * 0.2f;
		}
		else {
			rot.z = Vector3.Angle(Vector3.down, dir.normalized) * 0.2f;
		}

		rot.z = Mathf.Clamp(rot.z, -45, 45f);
		transform.eulerAngles = rot;
	}

	protected void KillMe() {
		destroyMe = true;
		Destroy(gameObject);
	}
}
