/*
 * Scrolls a background water tile down on each physics step and wraps it from below y -12.6 back
 * to 12.6. Each wrap picks a new random sprite and may mirror it. Movement copies the board's
 * spline delta when it is nonzero, otherwise it uses the global scroll speed, and it stops while
 * the background is not moving or the game is paused. On start the tile spawns waveNum wave
 * particles that sample random positions inside spawnAreaRange.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterWaveController : MonoBehaviour {
  /// <summary>
  /// Each instance adds itself in Awake and removes itself in OnDestroy.
  /// </summary>
  protected static List<WaterWaveController> s_wwcList; 
  public Vector2 spawnAreaRange = new Vector2( 43.35f, 6.24f );
  public Vector3 GetSpawnAreaRange() {
    // Picks a uniform point in a rectangle centred on this object; with the default range x falls
    // within ±21.675 of its x.
    float xPos = transform.position.x + Random.Range( -0.5f * spawnAreaRange.x, 0.5f * spawnAreaRange.x );
    float yPos = transform.position.y + Random.Range( -0.5f * spawnAreaRange.y, 0.5f * spawnAreaRange.y ); 
    return new Vector3( xPos, yPos, transform.position.z );
  }
  public static float waveScrollSpd = 4.0f;
  public Sprite[] spriteList;
  public GameObject waveParticle;
  public int waveNum;
  public bool useGlobalSettings;

  protected SpriteRenderer sr;
  protected Vector3 startPos;
  protected Vector3 endPos;
  protected Rigidbody2D rgbd2d;
  protected GlobalSettings.DelegateVoid movementDelegate;

  public void RollBG() {
    if( spriteList == null || spriteList.Length == 0 ) { return; }
    sr.sprite = spriteList[ Random.Range( 0, spriteList.Length ) ];
    // Half the time the current x scale is negated, so flips add up across rolls.
    if( Random.Range( 0.0f, 1.0f ) > 0.5f ) {
      Vector3 tempScale = transform.localScale;
      tempScale.x *= -1f;
      transform.localScale = tempScale;
    }
  }

  void OnDestroy() {
    if( s_wwcList != null ) { s_wwcList.Remove( this ); }
  }

  void Awake() {
    if( s_wwcList == null ) { s_wwcList = new List<WaterWaveController>(); }
    s_wwcList.Add( this );

    sr = GetComponent<SpriteRenderer>();
    startPos = transform.position;
    endPos = transform.position;
    rgbd2d = GetComponent<Rigidbody2D>();

    movementDelegate = new GlobalSettings.DelegateVoid( UpdateMovement );
  }

  void Start() {
    // Overrides the y values taken in Awake, while x and z keep the placed position.
    startPos.y = 12.6f;
    endPos.y = -12.6f;

    RollBG();

    if( waveParticle != null ) {
      for( int i=0; i<waveNum; ++i ) {
        GameObject wave = Instantiate( waveParticle );
        wave.transform.parent = transform;
        WaveController wc = wave.GetComponent<WaveController>();
        wc.getPosDelegate = GetSpawnAreaRange;
      }
    }
  }

  // Update is called once per frame
  void Update () {

  }

  void FixedUpdate() {
    if( movementDelegate != null ) { movementDelegate(); }
  }

  protected void UpdateMovement() {
    if( !GlobalSettings.bgMoving || GlobalSettings.gamePaused ) {
      return;
    }

    if( transform.position.y < endPos.y ) {
      RollBG();
      // Keeps the overshoot: at y -13 the tile moves to 12.6 + (-0.4) = 12.2.
      transform.position = startPos + Vector3.up*(transform.position.y - endPos.y);
    }

    Vector3 movementDelta;
    if( BoardSplineMover.deltaMoved != Vector3.zero ) {
      // The spline delta is used as it is, without scaling by Time.deltaTime.
      movementDelta = BoardSplineMover.deltaMoved;
    } else {
      movementDelta = Vector3.down*GlobalSettings.bgScrollSpeed*Time.deltaTime;
    }


    // With a Rigidbody2D present, the move goes through physics instead of a direct translate.
    if( rgbd2d == null ) { transform.Translate( movementDelta ); }
    else { rgbd2d.MovePosition( transform.position + movementDelta ); }
  }
}
