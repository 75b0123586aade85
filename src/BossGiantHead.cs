/*
 * Drives one boss head through a cycle of states held in updateDelegate. It slides down from
 * hiddenPosY to readyPosY over the current BreathController timer and waits for the DROP state. It
 * then releases its own spit objects at even intervals and/or starts a BossSpawnTimings, which
 * calls PingBehaviourDone when a round ends. After stayForRounds rounds it plays a death sequence
 * or simply slides back up, places its loot in the original parent and destroys itself. A static
 * reference to the last awakened head lets other code query it, end it or swap its spit list,
 * while rotDelegate rocks the head once it has arrived.
 */
using UnityEngine;

public class BossGiantHead : MonoBehaviour
{
	//------singleton
	protected static BossGiantHead bgh;
	
	public static bool HasBoss()
	{
		if ( bgh == null )
			return false;
		return true;
	}
	
	public static void ForceEnd()
	{
		if ( bgh == null )
			return;
		
		Destroy(bgh.gameObject);
	}
	
	/// <summary>
	/// Replaces the boss's spit list with the adder's list and restarts it from the first entry.
	/// The adder's old parent becomes the parent that spawned objects move into, and the adder
	/// itself is parked, inactive, under the boss.
	/// </summary>
	public static void AddNewList(BGHAdder adder)
	{
		if ( bgh == null )
			return;
		
		bgh.spitGOs = adder.goList;
		bgh.nextIdx = 0;
		
		bgh.oriParent = adder.transform.parent;
		adder.transform.parent = bgh.transform;
		adder.gameObject.SetActive(false);
		adder.transform.localPosition = Vector3.zero;
	}
	
	public GameObject[] spitGOs;
	
	public float readyPosY=9.2f;
	public float hiddenPosY=18f;
	public Transform spawnPos;
	
	public BossSpawnTimings bst;
	
	public int stayForRounds=1;

	public GameObject dieLoot;
	public AnimatorTriggerer bossAnims;
	public ParticleSystem dieParticles;
	
	public bool doRotate=true;

	protected Transform oriParent;
	
	protected float startTime=0.1f;
	protected float spawnIntervals;
	protected float timer;
	protected float movementTimer;
	protected float particleTimer;
	
	protected float rotRate=90f;
	
	protected GlobalSettings.DelegateVoid updateDelegate;
	protected GlobalSettings.DelegateVoid rotDelegate;
	
	protected Vector3 currPos;
	protected Vector3 oriRot;
	
	protected float[] sines;
	protected int nextIdx;
	
	public float spitTiming=0.32f;
	
	protected bool dead;
	
	/// <summary>
	/// Schedules the spit animation so that it starts spitTiming seconds before the attack is due.
	/// Example: time 1.0 starts it after 0.68 s. It is ignored while leaving, spawning the boss's
	/// own list or already waiting, so the first request in a cycle wins.
	/// </summary>
	public void SpitInTime(float time)
	{
		if ( bossAnims == null )
			return;
		
		if ( dead )
			return;
		
		if ( updateDelegate == UpdateLeave || updateDelegate == UpdateSpitAnim || updateDelegate == UpdateSpawning )
			return;		
		
		timer = time - spitTiming;
	
		updateDelegate = UpdateSpitAnim;
	}
	
	public void PingBehaviourDone()
	{
		stayForRounds--;
		
		if ( stayForRounds <= 0 )
		{
			dead = true;
			if ( bossAnims != null )
			{
				bossAnims.TriggerEnd();
				updateDelegate = UpdateDieAnim;
			}
			else
			{
				updateDelegate = UpdateLeave;
					
				if ( dieLoot != null )
				{
					if ( bst != null )
					{
						oriParent = bst.GetOriParent();
					}
					dieLoot.transform.parent = oriParent;
					dieLoot.transform.position = spawnPos.transform.position;
					
					dieLoot.SetActive(true);
					dieLoot = null;
				}
			}
		}else
		{
			// More rounds remain: wait for the current DROP to end, after which UpdateReady waits
			// for the next one.
			updateDelegate = UpdateStandbyReady;
		}
		
		// One-second duration shared by UpdateDieAnim and UpdateLeave, which count timer down
		// against startTime.
		timer = startTime = 1f;
	}
	
	void OnDestroy()
	{
		if ( bgh == this )
			bgh = null;
	}
	
	
	
	
	void Awake()
	{
		bgh = this;
		
		oriParent = transform.parent;
		transform.parent = null;
		
		
		currPos = transform.position;
		currPos.y = hiddenPosY;
		transform.position = currPos;
		sines = WaveText.GetSines();
		
		oriRot = transform.localEulerAngles;
		
		if ( bst != null )
		{
			bst.AddDoneDelegate( PingBehaviourDone);
	
			bst.SetOriParent(oriParent);
			bst.SetBGH(this);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		StartMoveIn();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( updateDelegate != null )
			updateDelegate();
		
		if ( rotDelegate != null )
			rotDelegate();
	}
	
	protected void StartDropBehaviour()
	{
		if ( bst != null )
		{
			bst.StartSpawning( BreathController.S_GetTimer() );
		}
		
		if ( spitGOs != null && spitGOs.Length > 0 )
		{
			updateDelegate = UpdateSpawning;
			
			float totalSpawnTimes = BreathController.S_GetTimer();
			
			// Spreads the spits evenly over the drop timer. A 6 s timer and 3 objects give 2 s
			// intervals; timer starts at 0, so the first object appears on the next frame, the
			// others at about 2 s and 4 s, and the round ends at 6 s.
			spawnIntervals = totalSpawnTimes/spitGOs.Length;
			timer = 0f;
			nextIdx = 0;
		}
	}
	
	protected void StartMoveIn()
	{
		startTime = timer = BreathController.S_GetTimer();
		updateDelegate = UpdateMoveIn;
		
		// Guards the division in UpdateMoveIn; with a zero timer the lerp fraction is 1 at once
		// and the head appears at readyPosY on the first frame.
		if ( startTime <= 0f )
			startTime = 0.1f;
	}
	
	protected void UpdateMoveIn()
	{
		timer -= Time.deltaTime;
		
		if ( timer <= 0f )
			timer = 0f;
		
		// Fraction grows from 0 to 1 as timer falls; with startTime 4 and 1 s left, y is 75% of
		// the way down, 11.4 for the default heights.
		currPos.y = Mathf.Lerp( hiddenPosY, readyPosY, 1f - (timer/startTime) );
		transform.position = currPos;
		
		if ( timer <= 0f )
		{
			updateDelegate = UpdateReady;
			
			if ( doRotate )
				rotDelegate = UpdateRotate;
		}
		
	}
	
	protected void UpdateReady()
	{
		if ( BreathController.S_GetState() != BreathController.GameStates.DROP )
			return;
		updateDelegate = null;
		
		StartDropBehaviour();
	}
	
	protected void UpdateSpawning()
	{
		timer -= Time.deltaTime*GlobalSettings.moveTimescale;
		
		if ( timer <= 0f )
		{
			timer += spawnIntervals;
			
			// Checked only after a full interval has passed, so the round ends one interval after
			// the last object appears.
			if ( nextIdx >= spitGOs.Length )
			{
				updateDelegate = null;
				PingBehaviourDone();
				return;
			}
			
			GameObject go = spitGOs[nextIdx];
			
			if ( go != null )
			{
				go.transform.position = spawnPos.position;
				go.transform.parent = oriParent;
				go.SetActive(true);
			}
			
			nextIdx++;
		}
	}
	
	protected void UpdateStandbyReady()
	{
		if ( BreathController.S_GetState() == BreathController.GameStates.DROP )
			return;
		updateDelegate = UpdateReady;
		
	}
	
	protected void UpdateLeave()
	{
		timer -= Time.deltaTime;
		
		if ( timer <= 0f )
			timer = 0f;
		
		currPos.y = Mathf.Lerp( readyPosY, hiddenPosY, 1f - (timer/startTime) );
		transform.position = currPos;
		
		if ( timer <= 0f )
		{
			Destroy(gameObject);
			
			updateDelegate = null;
		}
	}
	
	protected void UpdateDieAnim()
	{
		particleTimer -= Time.deltaTime;
		
		if ( particleTimer <= 0f )
		{
			dieParticles.transform.position = spawnPos.transform.position + Vector3.up*Random.Range(-1f,3f)
											+ Vector3.right*Random.Range(-2f,2f);
			dieParticles.Emit(10);
			
			// With startTime 1, a burst of 10 particles comes every 0.3 s at a random spot around
			// spawnPos.
			particleTimer += startTime*0.3f;
		}
		
		
		timer -= Time.deltaTime;
		// Loot appears halfway through the one-second animation, and only once because dieLoot is
		// cleared.
		if ( timer <= 0.5f && dieLoot != null )
		{
			if ( bst != null )
			{
				oriParent = bst.GetOriParent();
			}
			dieLoot.transform.parent = oriParent;
			dieLoot.transform.position = spawnPos.transform.position;
					
			dieLoot.SetActive(true);
			dieLoot = null;
		}
		
		
		if ( timer <= 0f )
		{
			timer = startTime = 1f;
			updateDelegate = UpdateLeave;
		}
	}
	
	protected void UpdateSpitAnim()
	{
		if ( bossAnims == null )
		{
			updateDelegate -= UpdateSpitAnim;
		}
		
		timer -= Time.deltaTime;
		if ( timer <= 0f )
		{
			// updateDelegate holds only this method here, so removing it leaves null and the head
			// idles until PingBehaviourDone or SpitInTime sets a new state.
			updateDelegate -= UpdateSpitAnim;
			bossAnims.TriggerStart();
		}
	}
	
	protected void UpdateRotate()
	{
		// At 90 degrees per second one pass through the table takes 4 s; the tilt is 45 degrees
		// times the table entry.
		movementTimer += Time.deltaTime*rotRate;
		if ( movementTimer >= 360f )
			movementTimer -= 360f;
		
		// movementTimer stays below 360, so degree stays within 0 to 359.
		int degree = Mathf.FloorToInt(movementTimer);
		
		float tilt = 45f*sines[degree];
		transform.localEulerAngles = oriRot + Vector3.forward*tilt;
	}
}
