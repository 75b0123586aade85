using UnityEngine;

public class VariableFrameAnim : MonoBehaviour
{
	public Sprite[] frames;
	public bool loop;
	public float fps = 10;

	protected bool playing = false;
	protected float timer = 0;
	protected SpriteRenderer sr;
	protected int currFrame = 0;
	protected float frameInterval = 0.1f;//Based off fps
	protected bool playBackwards = false;


	//Return current frame#
	public int CurrentFrame(){
		return currFrame;
	}

	//Gives total # of frames
	public int GetFrames(){
		return frames.Length;
	}

	//Go to a specific frame
	public void GoToFrame(int val){
		// Out-of-range values are ignored. Playback state is unchanged.
		if(val>=frames.Length || val < 0) return;
		currFrame = val;
		sr.sprite = frames[val];
	}

	//fromStart: Should reset at start- should usually be true, unless you were previously playing and would like to pick up where you left off
	//backward: Should play frames in reverse order
	//fps: To change animation speed. Leave out to use fps set in object
	public void Play(bool fromStart = true, bool backward = false, float fps = -1)
	{
		// Without a SpriteRenderer or any frames, Play does nothing and playing stays false.
		if(sr == null || frames==null || frames.Length==0) return;

		if(fps >0)
			SetFPS(fps);

		playing = true;
		playBackwards = backward;
		if(fromStart){
			if(!backward)
				currFrame = 0;
			else currFrame = frames.Length-1;
		}
		sr.sprite = frames[currFrame];
		// The first frame shows for a full interval before advancing.
		timer = frameInterval;
	}

	public void Stop(){
		playing = false;
	}

	//Change animation frames per second
	public void SetFPS(float val){
		if(val <= 0) return;
		fps = val;
		frameInterval = 1/fps;
	}



	void Awake(){
		sr = GetComponent<SpriteRenderer>();
		// Derives frameInterval from the inspector fps. A value of zero or less keeps 0.1.
		SetFPS(fps);
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!playing) return;

		timer -= Time.deltaTime;
		if(timer<=0)
		{
			if(timer<=0){
				// Adding rather than resetting keeps the leftover time, so the rate does not
				// drift. Only one frame advances per Update: at 10 fps a 0.25 s deltaTime leaves
				// -0.05, so the next Update advances again.
				timer += frameInterval;
				//Update frame
				if(!playBackwards)	{//If playing regularly
					currFrame++;
					if(currFrame >= frames.Length){	//If over end
						if(loop)currFrame -= frames.Length;
						else{
							playing = false;
							currFrame = frames.Length-1;
						}
					}
				}
				else{			//If playing in reverse
					currFrame--;
					if(currFrame < 0){	//If below 0
						if(loop)currFrame += frames.Length;
						else{
							playing = false;
							currFrame = 0;
						}
					}
				}
			}
			//Refresh sprite
			sr.sprite = frames[currFrame];
		}
	}
}
