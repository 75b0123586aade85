/*
 * Controls one storm cloud enemy and keeps a static list of every live cloud for class-wide
 * queries. The static methods count clouds whose directional target is still alive, switch one
 * cloud over to timer-target mode, and make eligible clouds zap the player. Each cloud runs its
 * own steps through updateDelegate: fly to the ship, wait, then either zap and leave, or, once
 * killed, wait, spawn wind and leave, and finally destroy itself when the exit move ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class StormCloudController : MonoBehaviour {

	public DirectionalTargets dtc;
	public TimerTargetController ttc;
	public Sprite timerSprite;
	public GameObject cloudSR;
	public GameObject zapPrefab;
	public GameObject windPrefab;
	protected StormCloudMovement stmc;
	protected bool hasZapped;

	/// <summary>
	/// Each cloud adds itself in Awake and removes itself in OnDestroy.
	/// </summary>
	protected static List<StormCloudController> stcList;

	public static int currSeed = 22;

	public static int DTCNum() {
		if (stcList == null) 
			return 0;
		int count = 0;
		foreach (StormCloudController stc in stcList) {
			if (stc.dtc == null || !stc.dtc.enabled)
				continue;
			if (!stc.dtc.GetIsDead())
				++count;
		}
		return count;
	}

	public static bool HasDTC() {
		if (stcList == null)
			return false;
		foreach (StormCloudController stc in stcList) {
			if (stc.dtc == null || !stc.dtc.enabled)
				continue;
			if (!stc.dtc.GetIsDead())
				return true;
		}
		return false;
	}

	public static void EnableOnTTC() {
		if (stcList == null)
			return;
		foreach (StormCloudController stc in stcList) {
			// Switches only the first eligible cloud from its directional target to its timer
			// target, then stops. Clouds with a timer target also need a directional target here.
			if (stc.ttc == null || stc.ttc.enabled || stc.dtc.GetIsDead())
				continue;

			stc.dtc.enabled = false;
			stc.ttc.enabled = true;
			stc.ttc.Init(0.01f, 0f, Vector3.zero, null, null);

			if (stc.timerSprite != null) {
				stc.ttc.spriteRenderer.sprite = stc.timerSprite;
				stc.ttc.SetOriSprite(stc.timerSprite);

				if (stc.ttc.spriteRenderer.GetComponent<FadeMeInOut>() != null) {
					stc.ttc.spriteRenderer.GetComponent<FadeMeInOut>().FadeIn(0.2f);
				}
			}

			break;
		}
	}

	public static void DoZap() {
		if (stcList == null)
			return;
		foreach (StormCloudController stc in stcList) {
			if (!stc.IsAlive() || !stc.ttc.enabled)
				continue;
			stc.TryDoZap();
		}
	}

	/// <summary>
	/// A cloud is dead if its enabled directional target has died. Otherwise it is alive while its
	/// timer target is off, or while the timer target is on and not yet dead.
	/// </summary>
	public bool IsAlive() {
		if (dtc.enabled && dtc.GetIsDead())
			return false;
		if (!ttc.enabled)
			return true;
		if (ttc.enabled && !ttc.GetIsDead())
			return true;

		return false;
	}


	void OnDestroy() {
		if (stcList == null)
			return;
		if (stcList.Contains(this)) {
			stcList.Remove(this);
		}
	}

	// Use this for initialization
	void Awake () {
		if (dtc == null) {
			dtc = GetComponent<DirectionalTargets>();
		}

		if (ttc == null) {
			ttc = GetComponent<TimerTargetController>();
		}

		if (stcList == null) {
			stcList = new List<StormCloudController>();
		}

		stcList.Add(this);

		stmc = GetComponent<StormCloudMovement>();

		if (cloudSR != null && Random.Range(0f, 1f) > 0.5f) {
			Vector3 scale = cloudSR.transform.localScale;
			scale.x *= -1f;
			cloudSR.transform.localScale = scale;
		}
	}

	void Start() {
		stmc.Init(stmc.GetTarget(), currSeed);
		updateDelegate = UpdateWaitMoveToShip;
	}

	protected GlobalSettings.DelegateVoid updateDelegate;
	// Update is called once per frame
	void Update() {
		if (updateDelegate != null)
			updateDelegate();

		UpdateBehaviour();
	}

	protected bool isDead;
	protected float waitZapTime = 1f;

	protected void TryDoZap() {
		// Setting isDead first makes sure each cloud zaps, and damages the player, at most once.
		if (ttc.enabled && !isDead && IsAlive()) {
			isDead = true;
			updateDelegate = UpdateWaitZap;
			waitZapTime = 1f;

			if (zapPrefab != null) {
				Instantiate(zapPrefab, transform.position, Quaternion.identity);
			}

			PlayerController.PingDamage(1);
		}
	}

	protected void UpdateBehaviour() {

		// Runs every frame after the step delegate and fires once, when the cloud is first found
		// dead. A directional kill leaves at once, while other deaths halve the remaining wait, so
		// the default 1s becomes 0.5s.
		if (!isDead && !IsAlive()) {
			isDead = true;

			updateDelegate = UpdateWaitDie;

			if (dtc.GetIsDead()) {
				waitZapTime = 0;
			}
			else {
				waitZapTime *= 0.5f;
			}

			stmc.speed *= 0.5f;
		}
	}

	protected void UpdateWaitMoveToShip() {
		if (stmc.GetTimer() > 0f)
			return;

		updateDelegate = UpdateWaitTimerDown;
	}

	protected void UpdateWaitTimerDown() {

	}

	protected void UpdateWaitDie() {
		waitZapTime -= Time.deltaTime * GlobalSettings.moveTimescale;
		if (waitZapTime > 0)
			return;

		GameObject go = null;

		if (windPrefab != null) {
			go = (GameObject)Instantiate(windPrefab, transform.position, Quaternion.identity);
		}
		if (go != null) {
			go.transform.parent = transform;
		}

		// Flies off 20 units left and 10 units up from where it died.
		stmc.MoveStraightHere(transform.position + new Vector3(-20, 10, 0));
		updateDelegate = UpdateWaitOffscreen;
	}

	protected void UpdateWaitZap() {
		waitZapTime -= Time.deltaTime * GlobalSettings.moveTimescale;
		if (waitZapTime > 0)
			return;
		updateDelegate = UpdateWaitOffscreen;
		// Carries on along its current heading for 10 units.
		stmc.MoveStraightHere(transform.position + stmc.GetDirection() * 10);
	}

	protected void UpdateWaitOffscreen() {
		// The movement timer reaches zero when the straight exit move has lasted its planned time.
		if (stmc.GetTimer() > 0)
			return;
		Destroy(gameObject);
		updateDelegate = null;
	}
}
