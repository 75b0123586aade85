/*
 * Implements a target that a Pather must pass straight through, entering on one random side and
 * leaving on the opposite side. Init picks the angles and starts a grow-in animation, which
 * UpdateMovement runs through movementDelegate until the collider becomes a trigger.
 * OnTriggerEnter2D checks the entry against inAngle, and OnTriggerExit2D checks the exit against
 * outAngle. OnState turns killing off for HOLD, and the empty damage overrides leave damage
 * through them with no effect.
 */
using UnityEngine;
public class DirectionalTargets : EnemyController {
	protected enum STATE
	{
		SPAWNING,
		READY,
	}
	protected STATE currState;

	public Sprite disableSprite;
	public Collider2D col2d;
	public SpriteRenderer targetableFront;
	public FadeMeInOut backFlash;
	public FadeMeInOut frontFlash;
	public SpriteRenderer barrelSR;
	public Sprite barrelDead;
	protected Sprite realOriSprite;

	protected float spawnLerpSpeed = 5.0f;
	protected float despawnSpeed = 1.5f;
	protected GlobalSettings.DelegateVoid movementDelegate;

	protected Vector3 holdingDir;

	/// <summary>
	/// Angles are in radians, measured from the target's centre, and each is kept within 0..2π by
	/// one subtraction. outAngle always sits half a turn from inAngle.
	/// </summary>
	protected float inAngle;
	protected float outAngle;
	public float inOutAngleRange = 45.0f;
	/// <summary>
	/// This value is in degrees because it is compared with Mathf.DeltaAngle results. The default
	/// range of 45 allows an entry or exit to be up to 22.5 degrees off.
	/// </summary>
	protected float inOutRange = 1.0f;

	protected bool correctEntry;
	protected bool canKill = true;

	protected Vector3 fullLocalScale;
	protected Color currCol;
	protected float minSizeLerp = 0.5f;

	public override void OnState(BreathController.GameStates state)
	{
		if (state == BreathController.GameStates.HOLD)
		{
			// Once HOLD starts the target can no longer be killed, and the disabled sprite is the
			// one a later pass leaves in place.
			canKill = false;
			if (disableSprite != null)
			{
				oriSprite = realOriSprite = disableSprite;
			}
			
			if (spriteRenderer.GetComponent<FadeMeInOut>() != null)
			{
				spriteRenderer.GetComponent<FadeMeInOut>().FadeOut(0.5f);
			}
			if (targetableFront != null)
			{
				targetableFront.enabled = false;
			}
		}
		
	}

	//called by the spawner
	public override void Init(float life, float speed, Vector3 playerPos, GameObject lifebar, GameObject target = null)
	{
		base.Init(life, speed, playerPos, lifebar, target);

		movementDelegate = UpdateSpawning;
		speed = 0.0f;
		// The random angle becomes the sprite's rotation, with the entry a further three quarters
		// of a turn on and the exit a quarter turn on. For example, randAngle 2.0 gives inAngle
		// 6.712 − 6.283 = 0.429 and outAngle 3.571.
		float randAngle = Random.Range(0.0f, Mathf.PI * 2.0f);
		inAngle = randAngle + (Mathf.PI * 1.5f);
		if (inAngle > Mathf.PI * 2.0f)
			inAngle -= Mathf.PI * 2.0f;
		outAngle = randAngle + (Mathf.PI * 0.5f);
		if (outAngle > Mathf.PI * 2.0f)
			outAngle -= Mathf.PI * 2.0f;

		Vector3 ang = transform.eulerAngles;
		ang.z = randAngle * Mathf.Rad2Deg;
		spriteRenderer.transform.eulerAngles = ang;

		fullLocalScale = transform.localScale;
		transform.localScale = Vector3.zero;
		currCol = spriteRenderer.color;
		currCol.a = 0.0f;
		spriteRenderer.color = currCol;

		inOutRange = inOutAngleRange * 0.5f;

		if (col2d == null)
		{
			col2d = GetComponent<Collider2D>();
		}
		if (col2d != null)
		{
			col2d.isTrigger = false;
		}
		realOriSprite = spriteRenderer.sprite;
	}

	/// <summary>
	/// If inAngle lies inside the arc fromRad..toRad, this redraws it from the rest of the circle
	/// and realigns outAngle and the sprite. A toRad above 2π marks an arc that wraps past zero.
	/// For example, with arc 0..π/2, draws come from 0..1.5π, and a draw of π/4 is pushed past the
	/// arc to 3π/4.
	/// </summary>
	public void CheckAvoidInAngle(float fromRad, float toRad)
	{
		bool arcWraps = false;
		if (toRad > (Mathf.PI * 2.0f))
		{
			arcWraps = true;
		}

		float angOff = inAngle;
		if (arcWraps && angOff < fromRad)
		{
			angOff += Mathf.PI * 2.0f;
		}
		if (angOff > toRad || angOff < fromRad)
		{
			return;
		}
		float maxAngle = (Mathf.PI * 2.0f) - (toRad - fromRad);
		float randAngle = Random.Range(0.0f, maxAngle);
		
		if (arcWraps && randAngle < fromRad)
		{
			randAngle += Mathf.PI * 2.0f;
		}

		if (randAngle > fromRad && randAngle < toRad)
		{
			randAngle = randAngle - fromRad + toRad;
		}

		inAngle = randAngle;
		if (inAngle > Mathf.PI * 2.0f)
			inAngle -= Mathf.PI * 2.0f;
		outAngle = randAngle + Mathf.PI;
		if (outAngle > Mathf.PI * 2.0f)
			outAngle -= Mathf.PI * 2.0f;

		Vector3 ang = transform.eulerAngles;
		ang.z = (randAngle + (Mathf.PI *0.5f)) * Mathf.Rad2Deg;
		spriteRenderer.transform.eulerAngles = ang;
	}

	protected override void UpdateBehaviour()
	{
	}
	protected override void UpdateMovement()
	{
		if (movementDelegate != null)
		{
			movementDelegate.Invoke();
		}
	}

	protected void UpdateSpawning()
	{
		if (currState != STATE.SPAWNING)
		{
			currState = STATE.SPAWNING;
		}
		Vector3 prevScale = transform.localScale;

		// Lerp slows as it nears the target. Once a frame's growth on x falls under minSizeLerp
		// per second, MoveTowards adds a fixed step so the scale exactly reaches fullLocalScale.
		// With speed 5 and a 0.02 s frame, this happens once the gap is under 0.1.
		transform.localScale = Vector3.Lerp(transform.localScale, fullLocalScale, spawnLerpSpeed * Time.deltaTime);

		//check for large frame space
		if (transform.localScale.x - prevScale.x < minSizeLerp * Time.deltaTime)
		{
			transform.localScale = Vector3.MoveTowards(transform.localScale, fullLocalScale, minSizeLerp * Time.deltaTime);
		}
		currCol.a = Mathf.Lerp(currCol.a, 1.0f, spawnLerpSpeed * Time.deltaTime);
		if (transform.localScale == fullLocalScale)
		{
			movementDelegate = null;
			currState = STATE.READY;
			currCol.a = 1.0f;
			if (col2d != null)
			{
				col2d.isTrigger = true;
			}
		}
		spriteRenderer.color = currCol;
	}

	protected override void OnTriggerEnter2D(Collider2D other) 
	{
		//check player boat collision
		if (other.tag != "Pather" || GetIsDead())
		{
			return;
		}

		// An entry counts only within inOutRange of inAngle while canKill holds. Any other entry
		// shows disableSprite until the Pather leaves.
		Vector3 diff = other.transform.position - transform.position;
		float rad = Mathf.Atan2(diff.y, diff.x);
		
		if (Debug.isDebugBuild)
		{
			Debug.Log("Enterangle " + (rad * Mathf.Rad2Deg) + " " + (inAngle * Mathf.Rad2Deg) + " " + Mathf.DeltaAngle((inAngle * Mathf.Rad2Deg), (rad * Mathf.Rad2Deg)));
		}

		if (canKill && Mathf.Abs(Mathf.DeltaAngle((inAngle * Mathf.Rad2Deg), (rad * Mathf.Rad2Deg))) < inOutRange)
		{
			correctEntry = true;
			if (targetableFront != null)
			{
				targetableFront.enabled = true;
			}
			if (backFlash != null)
			{
				backFlash.FadeIn(0.001f);
				backFlash.FadeOut(0.5f);
			}
		}
		else
		{
			oriSprite = disableSprite;
		}
	}
	protected void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag != "Pather" || GetIsDead())
		{
			return;
		}

		//alternative collision check
		if (!correctEntry)
		{
			// A pass that did not enter correctly only restores the sprite and can never kill.
			oriSprite = realOriSprite;
			return;
		}
		correctEntry = false;

		Vector3 diff = other.transform.position - transform.position;
		float rad = Mathf.Atan2(diff.y, diff.x);
		// The exit must fall within inOutRange of outAngle, opposite the entry. waitForDespawn
		// chooses between Die and SetDead.
		if (canKill && Mathf.Abs(Mathf.DeltaAngle((outAngle * Mathf.Rad2Deg), (rad * Mathf.Rad2Deg))) < inOutRange)
		{
			if (frontFlash != null)
			{
				frontFlash.FadeIn(0.001f);
				frontFlash.FadeOut(0.5f);
			}
			if (barrelDead != null && barrelSR != null)
			{
				barrelSR.sprite = barrelDead;
			}
			if (!waitForDespawn)
			{
				Die();
			}
			else
			{
				SetDead();
			}
		}

		if (targetableFront != null)
		{
			targetableFront.enabled = false;
		}
	
	}

	//to ensure we don't lose lives on the wrong angle

	public override void DelayedDamage(float val)
	{
	}

	/// <summary>
	/// Both damage overrides are empty, so this target's life is never lowered through them.
	/// </summary>
	public override void Damage(float val)
	{
	}


}
