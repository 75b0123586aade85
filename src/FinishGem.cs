/*
 * Runs a board object whose three crystals rise or sink according to a breath countdown. While
 * move is set, each physics step moves it by BoardSplineMover.deltaMoved, or scrolls it down at
 * bgScrollSpeed when that delta is zero. StartBreathTimer arms the countdown, UpdateCrystals turns
 * it into three raise flags, and DoCrystalMove eases each crystal toward its flag. A Ship or
 * WaypointMarker touch sets reached, which freezes the flags.
 */
using UnityEngine;
public class FinishGem : MonoBehaviour
{
	public FadeMeInOut flasher;
	public bool reached;
	public bool move;
	public GameObject crystal1;
	public GameObject crystal2;
	public GameObject crystal3;
	public bool scrollingOut;

	public GameObject pickupFX;
	public GameObject childContainer;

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
	protected bool upC1;
	protected bool upC2;
	protected bool upC3;
	public float crystalHeight = 3.4f;
	public float crystalMoveTime = 0.2f;

	protected float scrollSpeed = 2.0f;


	public float GetBreathTimer()
	{
		return breathTimer;
	}

	//invoked by the board mover at level restart
	public void Reposition(float time)
	{
		// If the spline gives a zero position, the object is placed at the height reached by
		// scrolling for time seconds; for example, time 10 at speed 2 gives y = 20.
		transform.position = BoardSplineMover.GetLastWPReverse();
		if (transform.position == Vector3.zero)
		{
			transform.position = Vector3.up * time * scrollSpeed;
		}
	}

	public void Reset()
	{
		reached = false;
		scrollSpeed = GlobalSettings.bgScrollSpeed;
		if (childContainer != null)
		{
			childContainer.SetActive(true);
		}
	}

	//called when minigame touch is released
	public void StartBreathTimer(float time)
	{
		breathTimer = time;
		greenThreshold = GlobalSettings.b_goodThreshold;
	}
	//called by the minigame if you release your touch too early
	public void ReleasedEarly()
	{
		// This puts the timer far outside the threshold windows, so every crystal sinks unless a
		// threshold is above 999.
		breathTimer = -999.0f;
	}

	void Start()
	{
		endPos = new Vector3(0.0f, 9.0f, 0);
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		if (scrollingOut)
		{
			return;
		}
		if (other.tag == "Ship" || other.tag == "WaypointMarker")
		{
			// The effect spawns only on the first touch since Reset last cleared reached.
			if (!reached && pickupFX != null)
			{
				GameObject go = (GameObject)Instantiate(pickupFX, transform.position, pickupFX.transform.rotation);
				go.transform.parent = transform;
			}
			reached = true;
		}
		if (other.tag == "Ship" && flasher != null)
		{
			flasher.FadeIn(0.1f);
			flasher.FadeOut(0.2f);
		}
	}
	protected void FixedUpdate()
	{
		UpdateMovement();
		UpdateCrystals();
		UpdateCrystalSinkness();
	}

	protected void UpdateCrystals()
	{
		if (!move)
		{
			return;
		}
		if (!move && !reached)
		{
			upC1 = false;
			upC2 = false;
			upC3 = false;
			return;
		}
		if (reached)
		{
			return;
		}
		// This method runs from FixedUpdate, so the timer drops by the fixed step. The first
		// window whose ± threshold contains the timer wins: perfect raises three crystals, great
		// two, good one.
		breathTimer -= Time.deltaTime;
		if (breathTimer < GlobalSettings.b_perfectThreshold && breathTimer > -GlobalSettings.b_perfectThreshold)
		{
			upC1 = true;
			upC2 = true;
			upC3 = true;
		}
		else if (breathTimer < GlobalSettings.b_greatThreshold && breathTimer > -GlobalSettings.b_greatThreshold)
		{
			upC1 = true;
			upC2 = true;
			upC3 = false;
		}
		else if (breathTimer < GlobalSettings.b_goodThreshold && breathTimer > -GlobalSettings.b_goodThreshold)
		{
			upC1 = true;
			upC2 = false;
			upC3 = false;
		}
		else
		{
			upC1 = false;
			upC2 = false;
			upC3 = false;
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

		// With no board delta, it scrolls down at bgScrollSpeed; otherwise it copies the delta,
		// using MovePosition when a Rigidbody2D is present.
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
	}

	protected void UpdateCrystalSinkness()
	{
		DoCrystalMove(crystal1, upC1);
		DoCrystalMove(crystal2, upC2);
		DoCrystalMove(crystal3, upC3);
	}

	protected void DoCrystalMove(GameObject go, bool goUp)
	{
		if (go == null)
		{
			return;
		}
		float targY = 0.0f;
		if (!goUp)
		{
			targY = -crystalHeight;
		}
		Vector3 newPos = go.transform.localPosition;
		// Speed is crystalHeight / crystalMoveTime, so a full move always takes crystalMoveTime;
		// the defaults give 3.4 units at 17 units/s, which is 0.2 s.
		newPos.y = Mathf.MoveTowards(newPos.y, targY, Time.deltaTime * (crystalHeight / crystalMoveTime));
		go.transform.localPosition = newPos;
	}
}
