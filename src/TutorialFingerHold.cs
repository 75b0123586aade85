/*
 * Loops a finger hint along a spline built from the waypoints. The finger fades in over
 * fadeInTime, moves from start to end over fingerMoveTime with the trail on, then waits
 * fadeOutTime while fading out, and starts again. updateDelegate holds the current stage, and each
 * stage hands off to the next when its timer runs out.
 */
using UnityEngine;
using Vectrosity;

public class TutorialFingerHold : MonoBehaviour 
{
	public SpriteRenderer fingerSR;
	public Sprite[] fingerSprites;
	public Transform[] waypoints;
	public TrailRenderer trail;
	public FadeMeInOut finger;

	public float fingerMoveTime = 1.5f;
	public float fadeOutTime = 1f;
	public float fadeInTime = 0.3f;

	protected VectorLine line;
	protected float currFrac;

	protected float timer;
	protected float startTime;
	
	protected GlobalSettings.DelegateVoid updateDelegate;

	protected void StartMoving()
	{
		// Does nothing if a loop is already running.
		if(updateDelegate != null)
			return;

		
		updateDelegate = UpdateSpawnIn;
		timer = fadeInTime;
		finger.FadeIn(timer);
		currFrac = 0;
		transform.position = line.GetPoint3D01(currFrac);
	}

	// Use this for initialization
	void Start () 
	{
		// The line must exist before StartMoving reads its first point.
		CreateLine();
		StartMoving();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(updateDelegate != null)
			updateDelegate();
	}

	protected void UpdateSpawnIn()
	{
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			updateDelegate = UpdateMovement;
			trail.enabled = true;
			currFrac = 0f;
			startTime = timer = fingerMoveTime;
		}
	}

	protected void UpdateMovement()
	{
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			currFrac = 1f;
			
		}
		else
		{
			// Fraction of the path covered: with fingerMoveTime 1.5 and 0.6 elapsed, timer is 0.9
			// and currFrac is 0.4.
			currFrac = 1f - timer/startTime;
		}
		
		transform.position = line.GetPoint3D01(currFrac);
		
		//Check time
		if(timer <= 0f)
		{
			updateDelegate = UpdateSpawnOut;
			timer = fadeOutTime;
			finger.FadeOut(0.5f);

			// Sprite index 1 shows while fading out and index 0 on respawn; both uses need at
			// least two sprites.
			if(fingerSR != null && fingerSprites.Length >= 2)
				fingerSR.sprite = fingerSprites[1];
		}
	}

	protected void UpdateSpawnOut()
	{
		timer -= Time.deltaTime;
		if(timer <= 0f)
		{
			// The trail is switched off before the jump back to the start and only comes back on
			// when movement resumes.
			trail.enabled = false;
			updateDelegate = UpdateSpawnIn;
			timer = fadeInTime;
			finger.FadeIn(timer);
			currFrac = 0;
			transform.position = line.GetPoint3D01(currFrac);

			if(fingerSR != null && fingerSprites.Length >= 2)
				fingerSR.sprite = fingerSprites[0];
		}
	}


	
	protected void CreateLine()
	{
		// The waypoints are read once here, so moving them later does not change the path.
		line = new VectorLine("FingerLine", new Vector3[50], null, 1.0f, LineType.Continuous, Joins.Weld);
		
		line.collider = false;
		
		Vector3[] points = new Vector3[waypoints.Length];
		
		for(int i = 0; i < waypoints.Length; i++)
		{
			points[i] = waypoints[i].position;
		}
		
		line.MakeSpline(points);
	}

}
