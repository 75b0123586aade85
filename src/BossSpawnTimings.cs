/*
 * Schedules a boss's spit objects by fraction of a drop's duration. StartSpawning picks the
 * earliest pending entry, and UpdateSpawn then activates every entry whose fraction has passed,
 * moves moveToTarget toward the next one and asks the head to play its spit animation in time.
 * Spawned entries are cleared, so each object is released once. When time runs out or nothing is
 * left, the registered done delegates end the round.
 */
using UnityEngine;

public class BossSpawnTimings : MonoBehaviour
{
	public static BossSpawnTimings bst;
	
	public SpitTimings[] spitGOs;		//timing is from 0.0 - 1.0

	public MoveToTarget moveToTarget;
	
	protected int nextIdx;
	protected float nextFrac;
	
	protected Transform oriParent;
	
	protected float timer;
	protected float currFrac;
	protected float startTimer=0.1f;
	
	protected BossGiantHead bgh;
	
	protected GlobalSettings.DelegateVoid spawnDelegate;
	protected GlobalSettings.DelegateVoid doneSpawnDelegate;
	
	public static void AddNewList(BSTAdder adder)
	{
		if ( bst == null )
			return;
		
		bst.spitGOs = adder.goList;
		bst.nextIdx = 0;
		
		bst.oriParent = adder.transform.parent;
		adder.transform.parent = bst.transform;
		adder.gameObject.SetActive(false);
		adder.transform.localPosition = Vector3.zero;
	}
	
	public Transform GetOriParent(){	return oriParent;}
	public void SetBGH(BossGiantHead val){	bgh = val;}
	public void SetOriParent(Transform val){	oriParent = val;}
	
	public void AddDoneDelegate(GlobalSettings.DelegateVoid del)
	{
		doneSpawnDelegate += del;
	}
	
	public void StartSpawning(float time)
	{
		startTimer = time;
		
		timer = 0f;
		spawnDelegate = UpdateSpawn;
		
		currFrac = 0f;
		// 99 marks that no entry is pending; any real timing from 0 to 1 is smaller.
		nextFrac = 99f;
		
		Vector3 nextPos = Vector3.zero;
		
		//get next timings
		for ( int i=0;i<spitGOs.Length;i++ )
		{
			if ( spitGOs[i].gameObject != null && nextFrac > spitGOs[i].timing )
			{
				nextFrac = spitGOs[i].timing;
				nextPos = spitGOs[i].gameObject.transform.localPosition;
			}
		}
		
		if ( moveToTarget != null )
			moveToTarget.MoveTo( nextPos , nextFrac*time);
		
		if ( nextFrac < 1f && bgh != null )
		{
			bgh.SpitInTime( nextFrac*time );
		}
	}
	
	void OnDestroy()
	{
		if ( bst == this )
			bst = null;
	}
	
	void Awake()
	{
		bst = this;
	}
	

	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( spawnDelegate != null )
			spawnDelegate();
	}
	
	protected void UpdateSpawn()
	{
		timer += Time.deltaTime;
		currFrac = timer/startTimer;
		
		// nextFrac above 10 is the 99 mark left by the pass that spawned the last entry, so the
		// round ends on the following frame even before startTimer runs out; doneSpawnDelegate is
		// called directly and expects a delegate added through AddDoneDelegate.
		if ( timer >= startTimer || nextFrac > 10f )
		{
			spawnDelegate = null;
			doneSpawnDelegate();
		}
		
		if ( currFrac < nextFrac )
			return;
		
		nextFrac = 99f;
		
		GameObject go;
		Vector3 nextPos = Vector3.zero;
		
		
		for ( int i=0;i<spitGOs.Length;i++ )
		{
			if ( spitGOs[i].gameObject != null )
			{
				if ( spitGOs[i].timing <= currFrac )
				{
					//spawn
					go = spitGOs[i].gameObject;
					if ( go != null )
					{
						go.transform.parent = oriParent;
						go.SetActive(true);
					}
					
					// Cleared so later passes and later StartSpawning calls skip it.
					spitGOs[i].gameObject = null;
				}else
				{
					if ( nextFrac > spitGOs[i].timing )
					{
						nextFrac = spitGOs[i].timing;
						nextPos = spitGOs[i].gameObject.transform.localPosition;
					}
				}
			}
		}
		
		
		if ( nextFrac != 99f )
		{
			// Example: at currFrac 0.31, with the next entry at 0.7 and startTimer 10, the target
			// and the spit get 3.9 s.
			float timeToNext = ((nextFrac-currFrac)*startTimer);
			
			if ( moveToTarget != null )
				moveToTarget.MoveTo( nextPos , timeToNext );
			
			if ( bgh != null )
			{
				bgh.SpitInTime( timeToNext );
			}
		}else
		{
			float timeLeft = ((1f-currFrac)*startTimer);
			
			if ( moveToTarget != null )
				moveToTarget.MoveTo( Vector3.down*5.5f , timeLeft );
		}
	}
	
	[System.Serializable]
	public class SpitTimings
	{
		public GameObject gameObject;
		public float timing;
	}
}
