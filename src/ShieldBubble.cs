/*
 * Makes the ship invulnerable while it is inside this trigger. enterCounter counts overlapping
 * ship colliders, and invulnerability ends when the last one leaves, when this object's collider
 * is disabled, or when the bubble is destroyed. Separately, once the breath controller reports its
 * panning state, a countdown scaled by GlobalSettings.moveTimescale starts and enables
 * enableThisOnTouch when it runs below zero.
 */
using UnityEngine;

public class ShieldBubble : MonoBehaviour
{
   public MonoBehaviour enableThisOnTouch; 

   public float moveTimer = 2;

   public Collider2D biggerCollider2D;
   public LerpScaler sprite;

   protected PlayerBoatMovement pbm;
   protected int enterCounter;

   protected bool startTimer;
	
   public bool GetIsActivated()
   {
      return enterCounter > 0;
   }

	void OnDestroy()
	{
		if(pbm != null && enterCounter > 0)
		{
			pbm.SetBoatInvul(false);
		}
	}

   void Start()
   {
   }

   void Update()
   {
      // A disabled collider sends no exit message, so the boat is released and the counter cleared
      // here.
      if(GetComponent<Collider2D>() != null && !GetComponent<Collider2D>().enabled && pbm != null)
      {
			pbm.SetBoatInvul(false);
         pbm = null;
         enterCounter = 0;
      }

      // Once set, startTimer stays true, so the countdown keeps running even after the state
      // changes.
      if(!startTimer && BreathController.S_GetState() == BreathController.S_GetPanningState())
      {
         startTimer = true;
      }

      if(!startTimer)
      {
         return;
      }

      moveTimer -= Time.deltaTime * GlobalSettings.moveTimescale;

      if(moveTimer < 0 && enableThisOnTouch != null && !enableThisOnTouch.enabled)
      {
         enableThisOnTouch.enabled = true;
      }
   }

   protected void OnTriggerEnter2D(Collider2D other)
   {
      if(other.tag != "Ship")
      {
         return;
      }

      PlayerBoatMovement boat = other.GetComponent<PlayerBoatMovement>();

      if(boat != null)
      {
         pbm = boat;

			boat.SetBoatInvul(true);

         if(sprite != null)
         {
            sprite.LerpToScale(1);
         }
         if(biggerCollider2D != null)
         {
            biggerCollider2D.enabled = true;
         }
      }

      // Every Ship-tagged collider is counted, even one without PlayerBoatMovement, to match the
      // decrement on exit.
      enterCounter++;
   }

   protected void OnTriggerExit2D(Collider2D other)
   {
      if(other.tag != "Ship")
      {
         return;
      }

      enterCounter--;
      if(enterCounter <= 0)
      {
         // Clamps the count at zero so extra exits cannot drive it negative.
         enterCounter = 0;
			
         if(pbm != null)
         {
				pbm.SetBoatInvul(false);
            pbm = null;
         }
      }
   }


}
