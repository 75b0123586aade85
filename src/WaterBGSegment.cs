/*
 * Scrolls a background sprite downward each physics step and wraps it back to the top once it
 * passes a lower bound, rerolling and possibly mirroring its sprite. Start sets the bounds from
 * the collider height and spawns wave children that sample points around the segment. With global
 * settings on, speed and pausing come from GlobalSettings, and board motion replaces the scroll.
 */
using UnityEngine;

public class WaterBGSegment : MonoBehaviour
{
	/// <summary>
	/// Width and height of the rectangle, centred on this object, inside which GetSpawnAreaRange
	/// picks points.
	/// </summary>
	public Vector2 spawnAreaRange = new Vector2(43.35f, 6.24f);

	public Sprite[] spriteList;
	public float moveSpeed;
	public float loopChance = 100; // percent

	public GameObject waveParticle;
	public int waveNum;

	protected SpriteRenderer sr;

	public bool useGlobalSettings;
	public bool disableCollision;
	public Collider2D col2d;
	public bool alwaysCheckBounds;

	protected Vector3 startPos;
	protected Vector3 endPos;
	public Collider2D col2dToDisable;
	public float disableTimer = 5f;
	protected Rigidbody2D rgbd2d;

	public bool despawnOnOffscreen;

	protected GlobalSettings.DelegateVoid movementDelegate;

	public Vector3 GetSpawnAreaRange()
	{
		float spawnX = transform.position.x + Random.Range(-0.5f * spawnAreaRange.x, 0.5f * spawnAreaRange.x);
		float spawnY = transform.position.y + Random.Range(-0.5f * spawnAreaRange.y, 0.5f * spawnAreaRange.y);
		return new Vector3(spawnX, spawnY, transform.position.z);
	}
	
	public void RollBG()
	{
		if (spriteList == null || spriteList.Length == 0)
			return;
		
		sr.sprite = spriteList[Random.Range(0, spriteList.Length)];
		
		// The sign of the current scale is kept, so repeated rolls toggle the mirroring rather
		// than reset it.
		if (Random.Range(0f, 1f) > 0.5f) {
			Vector3 scale = transform.localScale;
			scale.x *= -1f;
			transform.localScale = scale;
		}
	}

	public void MoveToTop()
	{
		
	}
	
	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		
		startPos = transform.position;
		endPos = transform.position;

		rgbd2d = GetComponent<Rigidbody2D>();

		movementDelegate = new GlobalSettings.DelegateVoid(UpdateMovement);
	}
	
	private void Start()
	{
		// Bounds grow by half the collider height so the sprite is fully past them before
		// wrapping; height 4 gives startPos.y 11.6 and endPos.y -11.6.
		startPos.y = 9.6f;
		endPos.y = -9.6f;

		if (col2d == null)
			col2d = GetComponent<Collider2D>();

		if (col2d != null) {
			startPos.y += col2d.bounds.size.y * 0.5f;
			endPos.y -= col2d.bounds.size.y * 0.5f;
		}
		else
		{
			startPos.y += 3f;
			endPos.y -= 3f;
		}

		RollBG();

		if (waveParticle != null)
		{
			for (int i = 0; i < waveNum; i++) {
				GameObject newWave = Instantiate(waveParticle) as GameObject;
				newWave.transform.parent = transform;
				WaveController wc = newWave.GetComponent<WaveController>();
				wc.parentCol = col2d;
				wc.getPosDelegate = GetSpawnAreaRange;
			}
		}

		if (useGlobalSettings)
			moveSpeed = GlobalSettings.bgScrollSpeed;
	}
	
	private void Update()
	{
		if (alwaysCheckBounds)
			UpdateCheckBounds();
	}

	private void FixedUpdate()
	{
		if (movementDelegate != null)
			movementDelegate();
	}

	protected void UpdateCheckBounds()
	{
		if (col2d == null)
			return;

		startPos.y = 9.6f;
		endPos.y = -9.6f;
		
		startPos.y += col2d.bounds.size.y * 0.5f;
		endPos.y -= col2d.bounds.size.y * 0.5f;
	}

	protected void UpdateMovement()
	{
		if (useGlobalSettings && !GlobalSettings.bgMoving)
			return;
		
		if (useGlobalSettings)
		{
			moveSpeed = GlobalSettings.bgScrollSpeed;
			// When the board moved this step the segment follows it and skips the scroll below.
			if (UpdateFollowBoard())
				return;
		}

		if (transform.position.y < endPos.y)
		{
			if (Random.Range(0.01f, 99.9f) < loopChance)
			{
				RollBG();
				// The overshoot carries to the top: endPos.y -11.6 and y -12 give 11.6 - 0.4 =
				// 11.2; x and z reset to their Awake values.
				transform.position = startPos + Vector3.up * (transform.position.y - endPos.y);
			}
			else
			{
				// One failed roll sets the chance to zero, so the segment never wraps again.
				loopChance = 0;

				if (despawnOnOffscreen)
				{
					Destroy(gameObject);
					return;
				}
			}
		}

		if (rgbd2d == null)
			transform.Translate(Vector3.down * moveSpeed * Time.deltaTime * GlobalSettings.moveTimescale);
		else
			rgbd2d.MovePosition(transform.position + Vector3.down * moveSpeed * Time.deltaTime * GlobalSettings.moveTimescale);

		// Inside FixedUpdate Time.deltaTime is the fixed step; once kinematic, this block stops
		// running.
		if (disableCollision && rgbd2d != null && !rgbd2d.isKinematic)
		{
			disableTimer -= Time.deltaTime;
			if (disableTimer <= 0f) {
				rgbd2d.isKinematic = true;
				if (col2dToDisable != null)
					col2dToDisable.enabled = false;
			}
		}
	}

	protected bool UpdateFollowBoard()
	{
		// Returns false when the board did not move, so UpdateMovement scrolls instead.
		if (BoardSplineMover.deltaMoved == Vector3.zero)
			return false;

		if (transform.position.y < endPos.y)
		{
			if (Random.Range(0.01f, 99.9f) < loopChance)
			{
				RollBG();
				transform.position = startPos + Vector3.up * (transform.position.y - endPos.y);
			}
			else
			{
				loopChance = 0;

				if (despawnOnOffscreen)
				{
					Destroy(gameObject);
					return true;
				}
			}
		}
		
		if (rgbd2d == null)
			transform.Translate(BoardSplineMover.deltaMoved);
		else
			rgbd2d.MovePosition(transform.position + BoardSplineMover.deltaMoved);
		
		if (disableCollision && rgbd2d != null && !rgbd2d.isKinematic)
		{
			disableTimer -= Time.deltaTime;
			if (disableTimer <= 0f) {
				rgbd2d.isKinematic = true;
				if (col2dToDisable != null)
					col2dToDisable.enabled = false;
			}
		}

		return true;
	}
}
