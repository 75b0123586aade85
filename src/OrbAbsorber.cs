/*
 * Moves and spins an object that follows the player's touch, and exposes the last instance to wake
 * through a static field so the static Spin calls can reach it. Update runs whichever spin routine
 * is stored in updateDelegate. FixedUpdate runs the movement routine in fixedUpdateDelegate, but
 * only while ownMovements is true. OnStartHold makes the object snap to targetMove every physics
 * step, and OnRelease switches to a speed-clamped glide back to restPosition and disables the
 * toucher collider. Callers steer targetMove through SetTargetMove or DeltaTargetMove.
 */
using UnityEngine;

public class OrbAbsorber : MonoBehaviour
{
   /// <summary>
   /// Assigned in Awake, so a later instance replaces an earlier one; Spin and Spin2 do nothing
   /// while it is null.
   /// </summary>
   public static OrbAbsorber playerController;

   public Collider2D orbToucher;

   public Vector3 restPosition;

   public float lerpSpeed = 10;

   public float maxSpeed = 20;

   public float minSpeed = 1;

   public bool ownMovements = true;

   private Vector3 targetMove;

   delegate void UpdateDelegate();

   private UpdateDelegate updateDelegate;

   private UpdateDelegate fixedUpdateDelegate;

   private float animTimer;

   private float animTimeMax;

   private Vector3 animGrowStop;
	
   private PlayerTouchController ptc;

   public static void Spin(float time)
   {
      if(playerController == null)
      {
         return;
      }

      // The timer and its start value both take time; with time 0 the spin routine skips the
      // rotation and resets the angle on its first frame.
      playerController.animTimer = playerController.animTimeMax = time;
      playerController.updateDelegate = playerController.UpdateSpin;
   }

   public static void Spin2(float time)
   {
      if(playerController == null)
      {
         return;
      }

      playerController.animTimer = playerController.animTimeMax = time;
      playerController.updateDelegate = playerController.UpdateSpin2;
   }

   public void EnableToucher()
   {
      if(!orbToucher.enabled)
      {
         orbToucher.enabled = true;
      }
   }

   public void OnStartHold()
   {
      fixedUpdateDelegate = UpdateMovement;
   }

   public void OnRelease()
   {
      fixedUpdateDelegate = UpdateSmoothMovement;

      orbToucher.enabled = false;
      targetMove = restPosition;
   }

   public void DisableOrbToucher()
   {
      if(orbToucher.enabled)
      {
         orbToucher.enabled = false;
      }
   }

   public void DeltaTargetMove(Vector3 delta)
   {
      // Zeroing z keeps drag deltas in the XY plane.
      delta.z = 0;

      targetMove += delta;
   }

   public void SetTargetMove(Vector3 val)
   {
      // Keeps the object's current depth and lifts the target 0.25 units, so (3, 1, 5) becomes (3,
      // 1.25, current z).
      val.z = transform.position.z;
      val.y += 0.25f;

      targetMove = val;
   }

   protected void Awake()
   {
      playerController = this;
   }

   // Use this for initialization
   void Start()
   {
      if(orbToucher == null)
      {
         orbToucher = GetComponentInChildren<Collider2D>();
      }

      if(orbToucher == null)
      {
         Debug.LogError("Orb toucher missing??");
      }
      else
      {
         // The collider starts disabled until EnableToucher turns it on.
         orbToucher.enabled = false;
      }

      ptc = PlayerTouchController.GetPTC();
   }

   protected void OnReleaseGesture()
   {
      orbToucher.enabled = false;
   }
	
   // Update is called once per frame
   void Update()
   {
      if(updateDelegate != null)
      {
         updateDelegate();
      }
   }

   protected void FixedUpdate()
   {
      if(fixedUpdateDelegate != null && ownMovements)
      {
         fixedUpdateDelegate();
      }
   }

   protected void UpdateMovement()
   {
      transform.position = targetMove;
   }

   protected void UpdateSmoothMovement()
   {
      Vector3 oldPos = transform.position;
      // Each step covers lerpSpeed*deltaTime of the remaining distance; with 10 and 0.02 that is a
      // fifth of the gap, which is then clamped below.
      transform.position = Vector3.Lerp(transform.position, targetMove, (lerpSpeed * Time.deltaTime));

      // Near the target the lerp step shrinks toward zero, so a step shorter than
      // minSpeed*deltaTime is replaced by a fixed-length one; MoveTowards never overshoots.
      if((transform.position - oldPos).magnitude < minSpeed * Time.deltaTime)
      {
         transform.position = Vector3.MoveTowards(transform.position, targetMove, minSpeed * Time.deltaTime);
      }
      // Far from the target the step is recomputed from oldPos and capped; with maxSpeed 20 and
      // deltaTime 0.02 it moves at most 0.4 units.
      if((transform.position - oldPos).magnitude > maxSpeed * Time.deltaTime)
      {
         transform.position = Vector3.MoveTowards(oldPos, targetMove, maxSpeed * Time.deltaTime);
      }
   }

   protected void UpdateSpin()
   {
      animTimer -= Time.deltaTime;

      if(animTimeMax != 0)
      {
         // The angle falls linearly from 180 to 0 as the timer runs out, for example 90 at half
         // time.
         transform.eulerAngles = new Vector3(0, 0, 180 * animTimer / animTimeMax);
      }

      if(animTimer <= 0)
      {
         // Snaps upright and clears the delegate so the spin stops.
         transform.eulerAngles = new Vector3(0, 0, 0);

         updateDelegate = null;
      }
   }

   protected void UpdateSpin2()
   {
      animTimer -= Time.deltaTime;

      if(animTimeMax != 0)
      {
         // Runs from -360 to 0, one full turn in the opposite sense to UpdateSpin.
         transform.eulerAngles = new Vector3(0, 0, -360 * animTimer / animTimeMax);
      }

      if(animTimer <= 0)
      {
         transform.eulerAngles = new Vector3(0, 0, 0);

         updateDelegate = null;
      }
   }
}
