/*
 * Runs the finish-line object, which moves with the board like other scrolling pieces. It shows a
 * breath countdown through a light sprite, three crystals and a rising coin, and it positions the
 * score text. StartBreathTimer arms the countdown that FixedUpdate decrements; UpdateCoin then
 * opens pickup, and Update hands the coin to the first boat inside the trigger. scorePosUpdate
 * holds the current score-text behaviour, which Reset, DoMoveScoreToTop and DoScoreDropOff swap,
 * and it returns to sticking to the line when an animation ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class FinishLine : MonoBehaviour {
	public Text scoreText;
	public FadeMeInOut flasher;
	public bool reached;
	public bool move;
	public SpriteRenderer lightSR;
	public Sprite lightGreenSprite;
	public Sprite lightYellowSprite;
	public Sprite lightRedSprite;
	public GameObject crystal1;
	public GameObject crystal2;
	public GameObject crystal3;
	public AnimatorTriggerer bigCoin;
	public GameObject collectFX;
	public ParticleSystem particles;
	public AnimatorTriggerer pickupEffect;
	public GameObject pickupEffectCont;
	public bool scrollingOut;

	protected float timer;
	protected float startTime;
	protected Vector3 startPos;
	protected Vector3 endPos;
	public float dropCoinUpVel = 20.0f;
	protected Vector3 dropVel;
	protected Vector3 dropAccel;
	//museum support
	protected float breathTimer;
	protected float greenThreshold;
	public float riseAnimTime = 1.0f;
	public float offsetTime = 0.3f;
	protected bool canPickup;
	protected bool coinRising;

	protected bool doCoin;

	protected List<PlayerBoatMovement> boats;
	public int pickupValue;
	protected GlobalSettings.DelegateVoid scorePosUpdate;
	public static int s_coinValue = 0;

	protected float scrollSpeed = 2.0f;

	//invoked by the board mover at level restart
	public void Reposition(float time)
	{
		// If the coin position is zero, the object falls back to the height reached by scrolling
		// for time seconds. The coin animation also returns to its underwater idle state.
		transform.position = BoardSplineMover.GetFinishCoinPos();
		if (transform.position == Vector3.zero)
		{
			transform.position = Vector3.up * time * scrollSpeed;
		}
		if (bigCoin != null)
		{
			bigCoin.Reset("finishCoin_underwaterIdle");
		}
	}

	public void Reset()
	{
		canPickup = false;
		reached = false;
		scrollSpeed = GlobalSettings.bgScrollSpeed;
		scorePosUpdate = UpdateScorePosStickToLine;
		Color col = scoreText.color;
		col.a = 1.0f;
		scoreText.color = col;
		if (bigCoin != null)
		{
			bigCoin.BoolPlayFalse("", true);
			bigCoin.Reset("finishCoin_underwaterIdle");
		}
		coinRising = false;
		doCoin = false;

		if (boats != null)
		{
			boats.Clear();
		}
	}

	//invoked by the LevelEndController
	public void DoMoveScoreToTop(float time)
	{
		timer = startTime = time;
		if (scoreText != null)
		{
			startPos = scoreText.transform.position;
		}
		scorePosUpdate = UpdateScorePosFloatUp;
	}
	//invoked by the LevelEndController
	public void DoScoreDropOff(float time)
	{
		scorePosUpdate = UpdateScorePosDropOff;
		timer = startTime = time;
		if (scoreText != null)
		{
			startPos = scoreText.transform.position;
		}
		dropVel = Vector3.zero;
		// This sets up a ballistic drop. The first value is the steady velocity that reaches y =
		// −11.52 in time seconds; the launch is then replaced by dropCoinUpVel, and the
		// acceleration is chosen so the curve still ends there. For example, with start 0 and time
		// 1: launch 20, accel −63.04, and 20 − 63.04·0.5 = −11.52. The sideways drift covers up to
		// ±5.4.
		dropVel.y = (-11.52f - startPos.y) / time;
		dropVel.x = Random.Range(-1.0f, 1.0f) * 5.4f / time; ;
		dropAccel = Vector3.zero;
		float goalY = dropCoinUpVel;
		float difY = goalY - dropVel.y;
		dropVel.y = goalY;
		dropAccel.y = -difY / (time * 0.5f);
	}

	//called when minigame touch is released
	public void StartBreathTimer(float time)
	{
		breathTimer = time;
		greenThreshold = GlobalSettings.b_goodThreshold;
		if (bigCoin != null)
		{
			bigCoin.BoolPlayFalse("", true);
		}
		coinRising = false;
		doCoin = true;
	}
	//called by the breath controller on coin pickup
	public void DoPickupCoin(PlayerBoatMovement pbm)
	{
		// Only the first call after Reset plays the pickup, awards pickupValue points to a
		// non-null boat and plays the sound. Later calls only keep reached true.
		if (!reached)
		{
			if (bigCoin != null)
			{
				bigCoin.TriggerStr("Pickup");
			}
			if (pbm != null)
			{
				pbm.PingPoints(pickupValue, 0.0f, false);
			}
			if (pickupEffect != null)
			{
				pickupEffect.TriggerStart();
				if (pickupEffectCont != null)
				{
					pickupEffectCont.transform.position = transform.position;
				}
			}
			SoundManager.PlayCoinSound();
		}
		reached = true;
	}

	void Start()
	{
		endPos = new Vector3(0.0f, 9.0f, 0);
		boats = new List<PlayerBoatMovement>();
		if (particles != null)
		{
			particles.GetComponent<Renderer>().sortingOrder = 101;
		}
		// This field is static, so it holds the pickupValue of whichever instance ran Start last.
		s_coinValue = pickupValue;
	}
	protected void OnTriggerEnter2D(Collider2D other)
	{
		if(scrollingOut)
		{
			return;
		}
		if (other.tag == "Ship" || other.tag == "WaypointMarker")
		{
			// Without a coin animation, a touch collects at once with no boat, so no points are
			// awarded. Otherwise the boat is queued for Update, which collects once canPickup is
			// set.
			if (bigCoin == null)
			{
				DoPickupCoin(null);
			}
			else
			{
				PlayerBoatMovement pbm = other.GetComponent<PlayerBoatMovement>();
				if (pbm != null)
				{
					boats.Add(pbm);
				}
			}
		}
		if (other.tag == "Ship" && flasher != null)
		{
			flasher.FadeIn(0.1f);
			flasher.FadeOut(0.2f);
		}
	}
	protected void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag == "Ship" || other.tag == "WaypointMarker")
		{
			if (bigCoin == null)
			{
				return;
			}
			PlayerBoatMovement pbm = other.GetComponent<PlayerBoatMovement>();
			if (pbm != null && boats.Contains(pbm))
			{
				boats.Remove(pbm);
			}
		}
	}
	protected void FixedUpdate()
	{
		UpdateMovement();
		if (scorePosUpdate != null && scoreText != null)
		{
			scorePosUpdate();
		}

		breathTimer -= Time.deltaTime;

		UpdateCrystals();
		UpdateLights();
		UpdateCoin();
	}

	protected void Update()
	{
		if (canPickup)
		{
			if (boats != null && boats.Count > 0)
			{
				// This runs every frame while a boat is queued, and the reached check in
				// DoPickupCoin limits it to one pickup.
				DoPickupCoin(boats[0]);
			}
		}
	}
	protected void UpdateLights()
	{
		if (lightSR == null)
		{
			return;
		}
		if (!move)
		{
			return;
		}
		if (!move && !reached)
		{
			if (lightRedSprite != null)
			{
				lightSR.sprite = lightRedSprite;
			}
			return;
		}

		// The light is green while the countdown is within greenThreshold either side of zero, and
		// yellow otherwise. A missing sprite leaves the last one shown.
		if (breathTimer < greenThreshold && breathTimer > -greenThreshold)
		{
			if (lightGreenSprite != null)
			{
				lightSR.sprite = lightGreenSprite;
			}
		}
		else if (lightYellowSprite != null)
		{
			lightSR.sprite = lightYellowSprite;
		}
	}

	protected void UpdateCrystals()
	{
		if (!move)
		{
			return;
		}
		if (!move && !reached)
		{
			if (crystal1 != null)
			{
				crystal1.SetActive(false);
			}
			if (crystal2 != null)
			{
				crystal2.SetActive(false);
			}
			if (crystal3 != null)
			{
				crystal3.SetActive(false);
			}
			return;
		}

		// Here the crystals are switched on and off rather than moved, and all of them hide once
		// the coin is reached.
		if (reached)
		{
			if (crystal1 != null)
			{
				crystal1.SetActive(false);
			}
			if (crystal2 != null)
			{
				crystal2.SetActive(false);
			}
			if (crystal3 != null)
			{
				crystal3.SetActive(false);
			}
			return;
		}

		if (breathTimer < GlobalSettings.b_perfectThreshold && breathTimer > -GlobalSettings.b_perfectThreshold)
		{
			if (crystal1 != null)
			{
				crystal1.SetActive(true);
			}
			if (crystal2 != null)
			{
				crystal2.SetActive(true);
			}
			if (crystal3 != null)
			{
				crystal3.SetActive(true);
			}
		}
		else if (breathTimer < GlobalSettings.b_greatThreshold && breathTimer > -GlobalSettings.b_greatThreshold)
		{
			if (crystal1 != null)
			{
				crystal1.SetActive(true);
			}
			if (crystal2 != null)
			{
				crystal2.SetActive(true);
			}
			if (crystal3 != null)
			{
				crystal3.SetActive(false);
			}
		}
		else if (breathTimer < GlobalSettings.b_goodThreshold && breathTimer > -GlobalSettings.b_goodThreshold)
		{
			if (crystal1 != null)
			{
				crystal1.SetActive(true);
			}
			if (crystal2 != null)
			{
				crystal2.SetActive(false);
			}
			if (crystal3 != null)
			{
				crystal3.SetActive(false);
			}
		}
		else
		{
			if (crystal1 != null)
			{
				crystal1.SetActive(false);
			}
			if (crystal2 != null)
			{
				crystal2.SetActive(false);
			}
			if (crystal3 != null)
			{
				crystal3.SetActive(false);
			}
		}
	}


	protected void UpdateScorePosStickToLine()
	{
		Vector3 pos = transform.position;
		scoreText.transform.position = pos;
		startPos = pos;
	}

	protected void UpdateScorePosFloatUp()
	{
		if (scoreText == null)
		{
			return;
		}
		timer -= Time.deltaTime;
		// Over startTime seconds, the text slides toward endPos while fading out; with time 2,
		// after 0.5 s it is a quarter of the way there at alpha 0.75. Once timer passes zero, it
		// returns to full alpha on the line.
		scoreText.transform.position = Vector3.Lerp(startPos, endPos, 1.0f - (timer / startTime));
		Color col = scoreText.color;
		col.a = timer / startTime;
		scoreText.color = col;
		if (timer < 0.0f)
		{
			col.a = 1.0f;
			scoreText.color = col;
			Vector3 pos = transform.position;
			scoreText.transform.position = pos;
			startPos = pos;
			scorePosUpdate = UpdateScorePosStickToLine;
		}
	}

	protected void UpdateScorePosDropOff()
	{
		timer -= Time.deltaTime;
		scoreText.transform.Translate(dropVel * Time.deltaTime, Space.World);
		dropVel += dropAccel * Time.deltaTime;
		if (timer <= 0.0f)
		{
			scorePosUpdate = UpdateScorePosStickToLine;
		}
	}

	protected void UpdateMovement()
	{
		if (!move)
		{
			if (GetComponent<Rigidbody2D>() != null)
			{
				GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			}
			return;
		}
		if (BoardSplineMover.deltaMoved == Vector3.zero)
		{
			scrollSpeed = GlobalSettings.bgScrollSpeed;
			if (GetComponent<Rigidbody2D>() != null)
			{
				GetComponent<Rigidbody2D>().velocity = Vector3.down * scrollSpeed;
			}
			else
			{
				transform.Translate((Vector3.down * scrollSpeed) * Time.deltaTime);
			}
		}
		else if (GetComponent<Rigidbody2D>() != null)
		{
			GetComponent<Rigidbody2D>().MovePosition(transform.position + BoardSplineMover.deltaMoved);
		}
		else
		{
			transform.Translate(BoardSplineMover.deltaMoved);
		}

		// With no coin animation to wait for, pickup opens as soon as the line moves.
		if (bigCoin == null && !canPickup)
		{
			canPickup = true;
		}
	}

	protected void UpdateCoin()
	{
		// Nothing happens until the countdown reaches riseAnimTime + offsetTime, which is 1.3 s
		// with the defaults. For example, StartBreathTimer(3) gets there after 1.7 s: the rise
		// starts and pickup opens. coinRising clears once the timer passes −b_goodThreshold, and
		// the rise does not retrigger.
		if (!doCoin || breathTimer > riseAnimTime + offsetTime)
		{
			return;
		}
		if (bigCoin == null)
		{
			return;
		}
		if (!canPickup && breathTimer < GlobalSettings.b_goodThreshold)
		{
			canPickup = true;
		}
		if (!coinRising && breathTimer > -GlobalSettings.b_goodThreshold)
		{
			bigCoin.BoolPlayTrue("", true);
			canPickup = true;
			coinRising = true;
		}
		if (coinRising && breathTimer < -GlobalSettings.b_goodThreshold)
		{
			coinRising = false;
		}
	}
}
