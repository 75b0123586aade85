/*
 * Runs a timed target: during a countdown a ring shrinks and fades in, then the target can be
 * damaged for a short window before it reverts, fades and, optionally, removes itself. Init hooks
 * UpdateRings and SpinBarrel onto the base updateDelegateOther. UpdateBehaviour and UpdateMovement
 * are overridden with empty bodies. The damage overrides check isTargetable, which only
 * UpdateRings sets. SetDead and the explosion overrides swap the barrel sprite and orient effects.
 */
using UnityEngine;

public class TimerTargetController : EnemyController {

	public GameObject ring;
	public SpriteRenderer flash;
	public Sprite targetablePip;
	public Sprite missSprite;
	public SpriteRenderer barrelSR;
	public Sprite targetableBarrel;
	public Sprite deadBarrel;
	public Sprite spinBarrel;
	protected Sprite oriBarrel;

	public float timeToTargetable = 2f;
	public bool spinMe = true;
	public float vulnerableScale = 0.17f;
	public bool despawnOnTime = true;
	public float vulnerableDuration;
	public float moveSpeed = 1.0f;
	public bool damageOnHit = true;
	public bool disappearOnTime = true;

	protected float startTime;
	protected float timer = 1.0f;

	protected float startScale;
	protected float blinkFlash;
	protected bool isTargetable;


	public bool GetTimerDone() {
		// Stays true once reached, since UpdateRings clamps timer to 0.
		return timer <= 0f;
	}

	public override void Init(float life, float speed, Vector3 direction, GameObject lifebar, GameObject target = null) {
		// Passes its own life field, so the life argument has no effect; speed is then replaced by
		// moveSpeed.
		base.Init(this.life, speed, direction, lifebar, target);
		this.speed = moveSpeed;
		this.direction = direction;

		updateDelegateOther += UpdateRings;

		updateDelegateOther += SpinBarrel;

		// startTime keeps the full countdown for the ring's scale and alpha ratios.
		startTime = timer = timeToTargetable;

		if (vulnerableDuration == 0) {
			// An unset duration defaults to a 0.4 second window.
			vulnerableDuration = 0.4f;
		}

		if (ring != null) {
			SpriteRenderer sr = ring.GetComponent<SpriteRenderer>();
			Color tempCol = sr.color;
			tempCol.a = 0f;
			sr.color = tempCol;
			startScale = ring.transform.localScale.x;
		}

		if (barrelSR != null) {
			oriBarrel = barrelSR.sprite;
		}
	}

	protected override void UpdateBehaviour() {
	}

	protected override void UpdateMovement () {
	}

	protected void SpinBarrel() {
		if (barrelSR == null || !spinMe) {
			return;
		}
		Vector3 rot = barrelSR.transform.eulerAngles;
		rot.z += rotRate * Time.deltaTime * GlobalSettings.moveTimescale;
		barrelSR.transform.eulerAngles = rot;
	}

	protected void UpdateRings() {
		// While a hit flash runs, the rest of the update waits, the timer included.
		if (blinkFlash > 0 && flash != null) {
			blinkFlash -= Time.deltaTime;
			if (blinkFlash <= 0) {
				flash.enabled = false;
			}
			return;
		}

		if (GlobalSettings.enemyHold) {
			return;
		}

		// The countdown uses unscaled Time.deltaTime, unlike the barrel spin, and pauses while
		// enemies hold.
		timer -= Time.deltaTime;
		if (!isDead) {
			if (timer <= 0 && !isTargetable && vulnerableDuration > 0f) {
				// Carries any overshoot: a timer of -0.01 becomes a 0.39 second window with the
				// default duration. Zeroing vulnerableDuration lets this happen only once.
				timer += vulnerableDuration;
				vulnerableDuration = 0;
				isTargetable = true;

				if (targetablePip != null && oriSprite != targetablePip) {
					oriSprite = targetablePip;

					if (barrelSR != null && targetableBarrel != null) {
						barrelSR.sprite = targetableBarrel;
					}
				}
			}

			if (timer <= 0 && isTargetable) {
				isTargetable = false;
				if (disappearOnTime && spriteRenderer.GetComponent<FadeMeInOut>() != null) {
					spriteRenderer.GetComponent<FadeMeInOut>().FadeOut();
				}
			}

			if (!isTargetable && barrelSR != null) {
				// NOTE: Given how everything else is structured, this is required :(
				if (oriBarrel != null && GlobalSettings.moveTimescale < 0.5f) {
					barrelSR.sprite = oriBarrel;
				} else if (spinBarrel != null && GlobalSettings.moveTimescale > 0.5f) {
					barrelSR.sprite = spinBarrel;
				}
			}
		
			// Ring visuals
			if (ring != null) {
				if (!isTargetable && vulnerableDuration > 0) {
					// Ring scale moves linearly from startScale to vulnerableScale and alpha from
					// 0 to 1; with startTime 2, timer 1, startScale 1 and the default 0.17, scale
					// is 0.585 and alpha is 0.5.
					float tempScale = vulnerableScale + timer/startTime*(startScale - vulnerableScale);
				
					ring.transform.localScale = new Vector3(tempScale, tempScale, 0.1f);
					SpriteRenderer sr = ring.GetComponent<SpriteRenderer>();
					Color tempCol = sr.color;
					tempCol.a = 1f - timer/startTime;
					sr.color = tempCol;
				} else {
					// The ring is hidden once the window opens or has been used.
					ring.transform.localScale = new Vector3(0,0,0);
				}
			}

			if (timer <= 0) {
				timer = 0;
				if (missSprite != null) {
					oriSprite = missSprite;
				}
			}
		}

		if (despawnOnTime) {
			if (timer <= 0) {
				// Removal waits until the fade has brought the sprite's alpha to 0.
				if (spriteRenderer.color.a == 0) {
					Die();
				}
			}
		}
	}

	// Takes repeated damage 

	public override void DelayedDamage(float val) {
		// Hits outside the vulnerable window, or on a target with no life left, are ignored.
		if (life <= 0 || !isTargetable) {
			return;
		}
		base.DelayedDamage(val);

		// Starts a 0.1 second flash, which UpdateRings counts down.
		blinkFlash = 0.1f;
		if (flash != null) {
			flash.enabled = true;
		}
	}

	public override void Damage(float val) {
		if (life <= 0 || !isTargetable) {
			return;
		}
		base.Damage(val);

		blinkFlash = 0.1f;
		if (flash != null) {
			flash.enabled = true;
		}
	}

	public override void SetDead() {
		// Prevents the death sprite swap and fade from running twice.
		if (isDead) {
			return;
		}
		base.SetDead();

		if (barrelSR != null && deadBarrel != null) {
			barrelSR.sprite = deadBarrel;
		}

		if (disappearOnTime && spriteRenderer.GetComponent<FadeMeInOut>() != null) {
			spriteRenderer.GetComponent<FadeMeInOut>().FadeOut();
		}
	}

	protected override void SpawnExplosion(Vector3 pos) {
		if (explosion == null) {
			// Without its own explosion, the spawner's shared explosion is used if there is one.
			EnemySpawnerController.SpawnExplosion(pos);
			return;
		}
			
		if (barrelSR != null) {
			// Aligns the explosion with the barrel's rotation.
			GameObject.Instantiate(explosion, pos, barrelSR.transform.rotation);
		} else {
			base.SpawnExplosion(pos);
		}
	}

	protected override void SpawnExplosionHit(Vector3 pos) {
		if (explosionHit == null) {
			EnemySpawnerController.SpawnExplosion(pos);
			return;
		}
		GameObject go = (GameObject)GameObject.Instantiate(explosionHit, pos, Quaternion.identity);
		if (emc != null && go != null) {
			Vector3 rot = go.transform.eulerAngles;
			Vector3 dir = emc.GetDirection();

			// Points the hit effect along the movement direction; a direction of (0, 1) gives 90°.
			rot.z = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

			Debug.Log ("ROT.z " + rot.z);
			go.transform.eulerAngles = rot;
		}
	}

	protected override void OnTriggerEnter2D(Collider2D other) {
		if (damageOnHit) {
			// With damageOnHit off, contact does nothing.
			base.OnTriggerEnter2D(other);
		}
	}
}
