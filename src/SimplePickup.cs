/*
 * Base pickup that awards points and multiplier to the ship touching it, keeps a static registry
 * of enabled pickups, and after pickup returns to the object pool or is destroyed. OnEnable
 * registers and re-arms the pickup. OnDisable unregisters it, parks it far away and clears its
 * delegates so a pooled instance starts fresh. OnTriggerEnter2D filters by tag, boat component and
 * the above and under water flags before calling the virtual DoPickup, which subclasses override.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimplePickup : MonoBehaviour
{
   /// <summary>
   /// One list shared by every pickup, subclasses included; it is created on the first OnEnable, so
   /// it is null until then.
   /// </summary>
   protected static List<SimplePickup> pickupList;

   public int points = 100;
   public float addMultiplier = 1;
   public bool aboveWater = true;
   public bool underWater = true;
   public bool useCoinSound = true;
   public bool canSwap;
   public GameObject smallSymbolPrefab;
   public bool objPooling;
   public GameObject pickupParticle;

   protected bool isEnabled = true;
   protected bool isPickedUp;

   protected GlobalSettings.DelegateVoid pickupDelegate;

   public static SimplePickup[] GetList()
   {
      if(pickupList == null)
      {
         return new SimplePickup[0];
      }
      else
      {
         // Returns a copy, so callers can iterate while pickups add or remove themselves.
         return pickupList.ToArray();
      }
   }

   public static int GetListCount()
   {
      if(pickupList == null)
      {
         return 0;
      }
      else
      {
         return pickupList.Count;
      }
   }

   //call this for the func to actually despawn
   public void DoDespawn()
   {
      if(objPooling)
      {
         ObjectPooling.S_ReturnObjToPool(gameObject, false);
      }
      else
      {
         Destroy(gameObject);
      }
   }

   public bool IsPickedUp()
   {
      return isPickedUp;
   }

   public void AddPickupDelegate(GlobalSettings.DelegateVoid del)
   {
      // Handlers accumulate until OnDisable clears them.
      pickupDelegate += del;
   }

   // Use this for initialization

   void OnEnable()
   {
      if(pickupList == null)
      {
         pickupList = new List<SimplePickup>();
      }

      pickupList.Add(this);   
      isPickedUp = false;

      isEnabled = true;
   }

   void OnDisable()
   {
      if(pickupList.Contains(this))
      {
         pickupList.Remove(this);
      }

      //clean up
      gameObject.SetActive(false);
      // Parks the object at (-500, -500, -500), far from play.
      transform.position = new Vector3(-500, -500, -500);

      pickupDelegate = null;
      isEnabled = false;
   }

   void OnDestroy()
   {
      if(pickupList == null)
      {
         return;
      }
      
      if(pickupList.Contains(this))
      {
         pickupList.Remove(this);
      }
   }

   protected void OnTriggerEnter2D(Collider2D other)
   {
      if(!isEnabled)
      {
         return;
      }

      if(other.tag != "Ship")
      {
         return;
      }

      PlayerBoatMovement pbm = other.GetComponent<PlayerBoatMovement>();

      if(pbm == null)
      {
         return;
      }

      // With aboveWater false only a submerged ship collects it; with both flags false it can
      // never be collected.
      if(!aboveWater && !pbm.IsUnderwater())
      {
         return;
      }
      if(!underWater && pbm.IsUnderwater())
      {
         return;
      }

      DoPickup(pbm);

      if(useCoinSound)
      {
         // The sound plays after DoPickup whenever useCoinSound is set.
         SoundManager.PlayCoinSound();
      }
   }

   protected virtual void DoPickup(PlayerBoatMovement pbm)
   {
      if(pbm == null || !isEnabled)
      {
         return;
      }
      
      isPickedUp = true;
      // Clearing isEnabled blocks a second trigger in the same frame before despawn.
      isEnabled = false;

      if(points != 0)
      {
         pbm.PingPoints(points, 0, true);
      }

      if(addMultiplier != 0)
      {
         pbm.PingMultiplier(addMultiplier);
      }

      if(smallSymbolPrefab != null)
      {
         ExhaleScoreScreen.AddSymbolPrefab(smallSymbolPrefab);
      }

      //run delegate for mouthpiece
      if(pickupDelegate != null)
      {
         pickupDelegate();
      }

      //do pickup VFX
      if(pickupParticle != null)
      {
         // The effect comes from the pool and is placed where the pickup was.
         GameObject particle = ObjectPooling.S_GetObjFromPool(pickupParticle);
         particle.transform.position = transform.position;
      }

      if(objPooling)
      {
         ObjectPooling.S_ReturnObjToPool(gameObject, false);
      }
      else
      {
         Destroy(gameObject);
      }
   }
}
