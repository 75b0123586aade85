/*
 * Handles a pickup coin that is either silver or gold and is chained to the next coin through
 * nextCoin. Picking up a gold coin awards the gold values and promotes the next coin to gold.
 * Picking up a silver coin awards the base values and demotes coins behind it through prevCoin.
 * Start and ReInit gild coins flagged golded and register each coin as its successor's prevCoin,
 * so the backward links exist before any pickup.
 */
using UnityEngine;

public class RaymanCoins : SimplePickup
{
   public int goldPoints;
   public int goldMultiplier;
   public GameObject silverSprite;
   public GameObject goldSprite;
   public GameObject smallSymbolPrefabGold;

   public bool golded;
   public RaymanCoins nextCoin;

   protected RaymanCoins prevCoin;
	
   public void TurnToSilver(bool doAll = false)
   {
      golded = false;

      if(goldSprite != null)
      {
         goldSprite.SetActive(false);
         silverSprite.SetActive(true);
      }
      
      // A demoted coin drops both links and no longer promotes or demotes its neighbours.
      nextCoin = null;

      RaymanCoins oldPrev = prevCoin;
      prevCoin = null;

      if(oldPrev != null && doAll)
      {
         // Passing false stops the walk, so demotion reaches at most two coins behind the picked
         // coin: its prevCoin and that coin's prevCoin.
         oldPrev.TurnToSilver(false);
      }
   }

   public void TurnToGold()
   {
      golded = true;

      if(goldSprite != null)
      {
         goldSprite.SetActive(true);
         silverSprite.SetActive(false);
      }

      // A coin that turns gold drops its backward link, so a later demotion that reaches it stops
      // there.
      prevCoin = null;
   }

   public void SetPrevCoin(RaymanCoins coin)
   {
      prevCoin = coin;
   }

   public void ReInit()
   {
      if(golded)
      {
         TurnToGold();
      }

      if(nextCoin != null)
      {
         nextCoin.SetPrevCoin(this);
      }
   }

   void Start()
   {
      if(golded)
      {
         TurnToGold();
      }

      if(nextCoin != null)
      {
         nextCoin.SetPrevCoin(this);
      }
   }

   protected override void DoPickup(PlayerBoatMovement pbm)
   {
      if(pbm == null)
      {
         return;
      }

      // This override does not check or clear isEnabled, passes false as the third PingPoints
      // argument, spawns no particle and is always destroyed rather than pooled.
      isPickedUp = true;

      if(golded)
      {
         if(goldPoints != 0)
         {
            pbm.PingPoints(goldPoints, 0, false);
         }
         if(goldMultiplier != 0)
         {
            pbm.PingMultiplier(goldMultiplier);
         }
   
         if(nextCoin != null)
         {
            // Promoting the successor makes the chain turn gold one coin at a time as gold coins
            // are collected.
            nextCoin.TurnToGold();
         }

         if(smallSymbolPrefabGold != null)
         {
            ExhaleScoreScreen.AddSymbolPrefab(smallSymbolPrefabGold);
         }
      }
      else
      {
         if(points != 0)
         {
            pbm.PingPoints(points, 0, false);
         }
         if(addMultiplier != 0)
         {
            pbm.PingMultiplier(addMultiplier);
         }

         if(prevCoin != null)
         {
            // A silver pickup breaks the chain behind it by demoting earlier coins.
            prevCoin.TurnToSilver(true);
         }

         if(smallSymbolPrefab != null)
         {
            ExhaleScoreScreen.AddSymbolPrefab(smallSymbolPrefab);
         }
      }

      if(pickupDelegate != null)
      {
         pickupDelegate();
      }

      Destroy(gameObject);
   }
}
