/*
 * Records the path of its object as positions sampled at most once every recordTimer seconds while
 * the object moves, and controls its TrailRenderer. StartRecord clears the route and the trail and
 * begins sampling almost at once. StopRecord halts sampling and keeps the points. GetRoute returns
 * a copy of all points or of those from a given index.
 */
using System.Collections.Generic;
using UnityEngine;

public class RouteMarker : MonoBehaviour
{
   public Vector3 prevPos;

   public float recordTimer = 0.1f;

   public float speed = 20;

   public float minSpeed = 1;

   protected List<Vector3> route;

   protected TrailRenderer trailRend;

   protected float timer = 0.2f;

   protected bool trailResetFlag;

   protected bool isRecording;

   // Use this for initialization
   void Awake()
   {
      route = new List<Vector3>();

      trailRend = GetComponent<TrailRenderer>();

      prevPos = transform.position;
   }

   void Start()
   {
      prevPos = transform.position;
   }

   void Update()
   {
      if(isRecording)
      {
         // The timer only runs down while the object moves, so standing still records nothing.
         if(prevPos != transform.position)
         {
            timer -= Time.deltaTime;

            if(timer <= 0)
            {
               route.Add(transform.position);

               // Adding instead of resetting carries the overshoot; a timer at -0.03 with
               // recordTimer 0.1 becomes 0.07.
               timer += recordTimer;
            }
         }

         prevPos = transform.position;
      }
   }

   public void EnableTrailRend(bool val)
   {
      trailRend.enabled = val;
   }

   public void StartRecord()
   {
      Reset();
      isRecording = true;

      // Set after Reset, which puts the timer at 0.2, so the first point is taken almost as soon
      // as the object moves.
      timer = 0.01f;
   }

   public void StopRecord()
   {
      isRecording = false;
   }

   public void Reset()
   {
      route.Clear();

      timer = 0.2f;

      ResetTrail();

      isRecording = false;
   }

   public Vector3[] GetRoute()
   {
      return route.ToArray();
   }

   public Vector3[] GetRoute(int fromIdx)
   {
      // An out-of-range index gives an empty array; with 10 points, fromIdx 4 returns the last 6.
      if(fromIdx < 0 || fromIdx >= route.Count)
      {
         return new Vector3[0];
      }

      Vector3[] answer = new Vector3[route.Count - fromIdx];
      route.CopyTo(fromIdx, answer, 0, answer.Length);

      return answer;
   }

   protected void ResetTrail()
   {
      if(!trailResetFlag)
      {
         trailResetFlag = true;
         // A negative lifetime drops the existing trail points; the Invoke calls this method again
         // 0.1 seconds later, and that call takes the else branch.
         trailRend.time = -1; //make all points instant
         Invoke("ResetTrail", 0.1f);
      }
      else
      {
         trailResetFlag = false;
         // An infinite lifetime keeps every new point until the next reset.
         trailRend.time = float.PositiveInfinity;
      }
   }
}
