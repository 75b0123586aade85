/*
 * Moves the camera smoothly toward a followed transform and plays short screen shakes, reached
 * through a static instance that Awake sets and OnDestroy clears only while it still points here.
 * FixedUpdate does the following, Update runs the shake, and both write the same position.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// The static helpers return zero or do nothing while this is null, for example before any
	/// camera's Awake or after it is destroyed.
	/// </summary>
	public static CameraController cameraController = null;
	public Transform follow = null;
	public BoxCollider followArea;
	public float speed = 1f;
	public float followOffsetZ = 0f;

	public float shakeMagnitude = .5f;
	public GameObject exitIndicator = null;
	protected Vector3 startPos;
	protected float timer;
	protected float timerStart;
	public Vector3 currShakeDirection;

	public static Vector3 GetPosition()
	{
		if (null == cameraController)
			return Vector3.zero;

		return cameraController.transform.position;
	}
	
	public static void FollowPlayer()
	{
		if (null == cameraController)
			return;
		
		cameraController.follow = PlayerController.playerController.transform;
	}
	
	public static void InitScreenSize()
	{
		// Both corners are projected one unit in front of the camera, so the stored size is the
		// visible world area at that depth.
		Vector3 screenbl = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 1.0f));
		Vector3 screenur = Camera.main.ScreenToWorldPoint(
			new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, 1f));
		
		GlobalSettings.screenSizeInWorld = new Vector2( screenur.x - screenbl.x, screenur.y - screenbl.y);
	}

	public static void S_DoScreenShake()
	{
		if (null == cameraController)
			return;

		cameraController.DoScreenShake();
	}

	public void DoScreenShake()
	{
		currShakeDirection = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
		currShakeDirection.Normalize();
		// The rest position is captured only when no shake is running, so a shake started
		// mid-shake restarts the timer but still settles at the original spot.
		if (timer <= 0f)
			startPos = transform.position;
		timerStart = timer = .1f;
	}
	
	void Awake()
	{
		cameraController = this;
		startPos = transform.position;
	}
	
	void OnDestroy()
	{
		if (cameraController == this)
			cameraController = null;
	}

	
	// Use this for initialization
	void Start () 
	{
		InitScreenSize();
		if (follow != null)
			followOffsetZ = this.transform.position.z - follow.position.z;

		InitIndicators();
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateScreenShake();
	}

	// Physics go in FixedUpdate
	protected void FixedUpdate()
	{
		if (follow == null)
			return;
		
		Vector3 target = follow.position;
		target.z = transform.position.z;
		Vector3 diff = target - transform.position;
		diff.z = 0f;

		if (diff.magnitude > .05f)
			diff.Normalize();

		// Each step moves a fixed fraction of the remaining gap: with speed 1 and a 0.02 s step, 2
		// percent, so motion slows near the target.
		transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * speed);
	}
	
	protected void InitIndicators()
	{
		if (null == exitIndicator)
			return;
		
	}

	protected void UpdateScreenShake()
	{
		if (timer <= 0f)
			return;
		
		timer -= Time.deltaTime;
		
		// One full sine period over the shake, offset from startPos, where the camera was when the
		// shake began.
		float mult = this.shakeMagnitude * Mathf.Sin(Mathf.PI * 2 * timer/timerStart);
		// While a shake runs this overwrites whatever FixedUpdate set, so following is paused for
		// the 0.1 s shake.
		this.transform.position = startPos + (mult * currShakeDirection);

		
		if (timer <= 0)
		{
			this.transform.position = startPos;
		}
	}
}
