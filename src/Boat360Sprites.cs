/*
 * Shows a boat heading by swapping sprites. Each frame currAngle eases toward targetAngle, then
 * the angle plus its offset picks an entry in boatSprites, the wave source is turned to match, and
 * the shadow is stretched sideways. The target heading comes from TurnTo, from ResetSpin, or, when
 * spinMyself is set, from the direction the transform moved since the last frame.
 */
using UnityEngine;

public class Boat360Sprites : MonoBehaviour {
	public SpriteRenderer targetSR;
	public BoatWaveController waveSource;
	public GameObject boatShadow;

	public Sprite[] boatSprites;
	public int anglePerSprite = 2;
	public float angleOffset = 90;

	public float boatShadowSideScale = 1.5f;

	public bool spinMyself = false;

	protected float targetAngle = 90;
	protected float currAngle = 90;

	protected int currIdx = 0;

	public float lerpSpeed = 1;
	protected Vector3 prevPos = Vector3.zero;

	public void TurnTo(float angle) {
		targetAngle = angle;
	}

	public float CurrAngle() {
		return currAngle;
	}

	public void ResetSpin(float angle = 90) {
		prevPos = transform.position;
		targetAngle = angle;
	}

	void Start () {	
		prevPos = transform.position;
	}
	
	void Update () {
		UpdateMovement();
		UpdateSpin();
	}

	protected void UpdateSpin() {
		if(!spinMyself) { return; }
		// A frame without movement keeps the last heading instead of taking Atan2(0,0), which is
		// 0.
		if(transform.position - prevPos == Vector3.zero) { return; }
		Vector3 diff = transform.position - prevPos;
		targetAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		prevPos = transform.position;
	}

	protected void UpdateMovement() {
		currAngle = Mathf.LerpAngle(currAngle, targetAngle, Time.deltaTime * GlobalSettings.moveTimescale * lerpSpeed);
		SetRotSprite(currAngle);
		SetShadowScale(currAngle);
	}

	protected void SetRotSprite(float angle) {
		if(boatSprites == null) { return; }
		angle += angleOffset;
		while(angle > 360) { angle -= 360;}
		while(angle < 0) { angle += 360;}
		// With anglePerSprite 2, currAngle 90 and offset 90, the angle becomes 180 and picks index
		// 90. An index past the array's end leaves the sprite as it is.
		int spIdx = Mathf.FloorToInt(angle / anglePerSprite);
		if(currIdx == spIdx || spIdx >= boatSprites.Length) { return; }
		targetSR.sprite = boatSprites[spIdx];
		currIdx = spIdx;
		if(waveSource != null) {
			Vector3 euler = waveSource.transform.eulerAngles;
			euler.z = angle + 180;
			waveSource.transform.eulerAngles = euler;
		}
	}

	protected void SetShadowScale(float angle) {
		if(boatShadow == null) { return; }

		float flatScale = boatShadowSideScale - 1;
		// The shadow is widest facing 0 or 180 degrees and has scale 1 at 90 or 270. With a side
		// scale of 1.5 at 60 degrees it gives 1 + 0.5·0.5 = 1.25.
		float targetScale = 1 + Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad) * flatScale);
		Vector3 scale = boatShadow.transform.localScale;
		scale.x = targetScale;
		boatShadow.transform.localScale = scale;
	}
}
