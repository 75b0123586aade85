using System.Collections.Generic;
using UnityEngine;

public class PointsTunnel : MonoBehaviour {

	public float multiplier = 5f;
	public int pointsPerPellet = 100;

	public PointsTunnelEnd start;
	public PointsTunnelEnd end;
	public GameObject middlePoints;

	public FadeMeInOut fadeOutOverlay;
	public GameObject bgSprite;

	protected List<SimplePickup> middlePts;
	protected bool invalidated;
	protected bool hasTouchedStart;
	protected bool hasTouchedEnd;

	protected PlayerBoatMovement boat;
	protected int enterCounter;
	protected int pickedUpCount;

	protected bool inactive;
	
	public void OnPlayerFirstEnter(){
		
		if(!start.hasTouch){
			invalidated = true;}
		
	}

	public void InvalidateMe(){
		invalidated = true;		
	}

	//a function called by say, the Harbor upon exhale end to check where the player was to see if they deserve the multiplier
	public bool HasStartAndEnd(){
		return hasTouchedEnd && hasTouchedStart;

	}

	protected void DoFadeAway(){

		if(bgSprite != null){
			bgSprite.SetActive(false);}


		fadeOutOverlay.gameObject.SetActive(true);
		fadeOutOverlay.FadeOut(0.5f);

		if(start != null && start.gameObject != null){
			start.gameObject.SetActive(false);
		}
		if(end != null && end.gameObject != null){
			end.gameObject.SetActive(false);
		}
		foreach (SimplePickup pickup in middlePts)
		{
			if(pickup != null && pickup.gameObject != null){
				pickup.gameObject.SetActive(false);
			}
		}	
	}


	protected void TouchStart(){

		if(invalidated){
			return;}

		hasTouchedStart = true;
		// Start and end each count as one pellet toward pickedUpCount, just like middle pellets.
		pickedUpCount++;

		if(boat == null){
			boat = start.GetPBM();
		}
		// Clearing start means a second start delegate call cannot overwrite boat.
		start = null;
	}

	protected void TouchEnd(){
		// Keeps end from paying again after the tunnel has already paid out on exit.
		if(inactive){ return;}

		hasTouchedEnd = true;
		end = null;

		pickedUpCount++;

		float points = pickedUpCount * pointsPerPellet;

		// The multiplier applies only when start was touched first, nothing invalidated the run
		// and every middle pellet was collected. E.g. start, 3 pellets and end at 100 each give
		// 500 points with multiplier 5.
		if(!invalidated && hasTouchedStart && middlePts.Count == 0)
		{
			boat.PingPoints(Mathf.CeilToInt(points), multiplier);
		}else{
			boat.PingPoints(Mathf.CeilToInt(points), 0);
		}

		GoInactive();
		DoFadeAway();
	}

	//if the PBM leaves without touching the end bit, give the collected points without the multiplier
	protected void DoNoTouchEndPoints(){
		float points = pickedUpCount * pointsPerPellet;
		boat.PingPoints (Mathf.CeilToInt (points), 0);

		GoInactive();
		DoFadeAway();
	}

	protected void GoInactive(){
		//turn off all colliders
		Collider2D[] cols = this.GetComponentsInChildren<Collider2D>();
		foreach(Collider2D c in cols)
		{
			c.enabled = false;
		}
		cols = this.GetComponents<Collider2D>();
		foreach(Collider2D c in cols)
		{
			c.enabled = false;
		}
		inactive = true;
	}

	protected void PickupCallback(){

		// middlePts is null until Start runs.
		if(middlePts == null){ return;}//hack fix for OnDisable destroying pickups when this is not active

		// Picking a middle pellet before touching start loses the multiplier for this run.
		if(!hasTouchedStart){
			invalidated = true;}

		pickedUpCount++;

		SimplePickup pickedUp = null;
		// Every pellet still on the list is pulsed. Only the last picked-up pellet found is
		// removed, so the callback assumes one pickup per call.
		foreach(SimplePickup pickup in middlePts)
		{
			if(pickup.IsPickedUp())
			{
				pickedUp = pickup;
			}else{
				ScalePulser pulser = pickup.GetComponent<ScalePulser>();
				if(pulser != null){
					pulser.Pulse();
				}
			}
		}

		if(pickedUp != null)
		{
			middlePts.Remove(pickedUp);
		}
		if(end != null){
			ScalePulser currPuls = end.GetComponent<ScalePulser>();
			if(currPuls != null){
				currPuls.Pulse();
			}				
		}

	}


	// Use this for initialization
	protected void Awake () {
		
	}

	protected void Start () {
		
		middlePts = new List<SimplePickup>(middlePoints.GetComponentsInChildren<SimplePickup>());

		//fine-tuning - you only get the points bonus if you pick all the pellets in between, so we need to know when they pick the first IN BETWEEN (don't count entering/exiting start)
		//and when they let them all go (don't count exit) 
		foreach (SimplePickup pickup in middlePts)
		{
			pickup.AddPickupDelegate(PickupCallback);//bind to the pickup box delegate
		}
		start.GetComponent<SimplePickup>().AddPickupDelegate(TouchStart);//start is either touched or not
		end.GetComponent<SimplePickup>().AddPickupDelegate(TouchEnd);//end too
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	protected void OnTriggerEnter2D(Collider2D other){
		if(other.tag != "Ship"){return;}
		//using an enter counter because trigger calls can happen in wrong order
		if(enterCounter == 0 || boat == null){
			boat = other.GetComponent<PlayerBoatMovement>();
		}
		enterCounter++;

		if(Debug.isDebugBuild){
			Debug.Log("ENTER"+ enterCounter);}
		
	}

	protected void OnTriggerExit2D(Collider2D other){

		if(other.tag != "Ship"){return;}
		enterCounter--;

		// Leaving any tunnel trigger before the end pays the pellets so far with no multiplier.
		// GoInactive makes later exits skip this.
		if(!inactive)//end hasn't trigger yet, shut off the tunnel manually
		{
			DoNoTouchEndPoints();
		}

		if(Debug.isDebugBuild){
			Debug.Log("Exit" + enterCounter);}


	}


}
