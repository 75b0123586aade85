/*
 * Moves the claude character along two splines built from waypoint transforms and drives its
 * animator, effects and scale through timed inhale and exhale phases. Each public Move or Start
 * call sets a timer and picks a phase delegate. Update runs that delegate, which sets currFracPos
 * and from it targetMove, then runs a separate movement delegate that eases the transform toward
 * targetMove. Each phase delegate spots its first frame by comparing currState with its own state,
 * so the Move calls set READY first to force that setup. theLine is used for moving in (fractions
 * 0 to 0.5) and out (0.5 to 1), and gameLine for the inhale and exhale moves.
 */
using UnityEngine;
using Vectrosity;

public class InLevelClaude : MonoBehaviour
{
    public enum STATE
    {
        READY,
        MOVEIN,
        INHALE,
        EXHALE,
        MOVEOUT,
        MOVE_EXHALE,
        MOVE_INHALE
    }

    public AnimatorTriggerer claude;           //where animator is
    public AnimatorTriggerer inhaleFx;
    public AnimatorTriggerer exhaleFx;
    public ParticleSystem cloudParticles;

    /// <summary>
    /// Awake samples these positions once into the theLine and gameLine splines, so moving the
    /// transforms later does not change the paths.
    /// </summary>
    public Transform[] waypoints;
    public Transform[] gameWaypoints;

    public Transform boat;

    public float exhaleScaleTo = 0.7f;
    public Vector3 followOffset = new Vector3(0, -2, 0);

    protected VectorLine theLine;
    protected VectorLine gameLine;

    /// <summary>
    /// Fraction from 0 to 1 along whichever spline the current phase uses, passed to GetPoint3D01.
    /// </summary>
    protected float currFracPos = 0;

    /// <summary>
    /// Written by the phase updaters and read by UpdateMovement, which eases claude toward it.
    /// </summary>
    protected Vector3 targetMove;

    /// <summary>
    /// Lets each phase updater run its one-time setup on the first frame it sees a state other than
    /// its own.
    /// </summary>
    protected STATE currState = STATE.READY;

    /// <summary>
    /// updateDelegate runs the timed phase and updateMovement moves the transform, and Update calls
    /// them in that order.
    /// </summary>
    protected GlobalSettings.DelegateVoid updateDelegate;
    protected GlobalSettings.DelegateVoid updateMovement;

    protected float timer = 0;
    protected float startTime = 0;

    /// <summary>
    /// inhaleScale is claude's starting localScale and exhaleScale is that times exhaleScaleTo, so
    /// a scale of 1 with 0.7 gives 0.7.
    /// </summary>
    protected Vector3 inhaleScale;
    protected Vector3 exhaleScale;

    /// <summary>
    /// moveLerpSpd is the per-second lerp factor, and minSpeed is the smallest distance per second
    /// claude moves, so easing does not crawl near the target.
    /// </summary>
    protected float moveLerpSpd = 10;
    protected float minSpeed = 0.1f;

    protected bool followingBoat = false;

    /// <summary>
    /// Draws each waypoint path in the editor as spheres joined by lines, drawing the first point
    /// on its own because the loop starts at index 1.
    /// </summary>
    void OnDrawGizmos()
    {
        if (waypoints != null)
        {
            if (waypoints.Length > 0)
                Gizmos.DrawSphere(waypoints[0].position, 0.2f);

            for (int i = 1; i < waypoints.Length; i++)
            {
                Gizmos.DrawLine(waypoints[i - 1].position, waypoints[i].position);
                Gizmos.DrawSphere(waypoints[i].position, 0.2f);
            }
        }
        if (gameWaypoints != null)
        {
            if (gameWaypoints.Length > 0)
                Gizmos.DrawSphere(gameWaypoints[0].position, 0.2f);

            for (int i = 1; i < gameWaypoints.Length; i++)
            {
                Gizmos.DrawLine(gameWaypoints[i - 1].position, gameWaypoints[i].position);
                Gizmos.DrawSphere(gameWaypoints[i].position, 0.2f);
            }
        }
    }

    /// <summary>
    /// Snaps claude to fraction 0 of theLine, or of gameLine when inLoop is true, and sets
    /// targetMove to the same point so no easing follows. updateDelegate and currState are left as
    /// they are.
    /// </summary>
    public void Reset(bool inLoop=false)
    {
        if (claude != null)
        {
            claude.TriggerStr("Reset");
            claude.BoolPlayFalse("Inhale", true);
        }
        if (inhaleFx != null)
            inhaleFx.BoolPlayFalse();

        currFracPos = 0;        
        Vector3 pos;

        if (!inLoop)
        {
            pos = theLine.GetPoint3D01(currFracPos);
            claude.transform.position = pos;
            targetMove = pos;
        }
        else
        {
            pos = gameLine.GetPoint3D01(currFracPos);
            claude.transform.position = pos;
            targetMove = pos;
        }

        // Stops easing until the next move phase installs a movement delegate again.
        updateMovement = null;


    }

    public void DoTalk()
    {
        if (claude == null) return;

        claude.BoolPlayTrue("Talk", true);
    }

    public void StopTalk()
    {
        if (claude == null) return;

        claude.BoolPlayFalse("Talk", true);
    }

    /// <summary>
    /// Replacing updateDelegate ends any running move phase. The midpoint target only has effect
    /// while a movement delegate is installed.
    /// </summary>
    public void StartInhale(float time)
    {
        updateDelegate = UpdateInhale;
        timer = time;

        if (claude != null)
            claude.BoolPlayTrue("Inhale", true);
        if (inhaleFx != null)
            inhaleFx.BoolPlayTrue();

        currFracPos = 0.5f;
        targetMove = theLine.GetPoint3D01(currFracPos);
    }

    public void StopInhale()
    {
        if (claude != null)
            claude.BoolPlayFalse("Inhale", true);
        if (inhaleFx != null)
            inhaleFx.BoolPlayFalse();
    }

    public void StartExhale(float time)
    {
        updateDelegate = UpdateExhale;
        timer = time;

        if (claude != null)
            claude.BoolPlayTrue("Exhale", true);
        if (exhaleFx != null)
            exhaleFx.BoolPlayTrue();
        if (cloudParticles != null)
            cloudParticles.Play();

        currFracPos = 1f;
        targetMove = gameLine.GetPoint3D01(currFracPos);
    }

    public void StopExhale()
    {
        if (claude != null)
            claude.BoolPlayFalse("Exhale", true);
        if (exhaleFx != null)
            exhaleFx.BoolPlayFalse();
        if (cloudParticles != null)
            cloudParticles.Stop();
    }

    /// <summary>
    /// Setting READY makes UpdateMoveIn run its setup on the next frame, even if the last phase was
    /// also MOVEIN.
    /// </summary>
    public void MoveIn(float time)
    {
        currState = STATE.READY;

        updateDelegate = UpdateMoveIn;
        timer = time;
    }

    public void MoveOut(float time)
    {
        StopInhale();

        currState = STATE.READY;

        updateDelegate = UpdateMoveOut;
        timer = time;
    }

    public void MoveInhale(float time)
    {
        currState = STATE.READY;

        updateDelegate = UpdateMoveInhale;
        timer = time;
    }

    public void MoveExhale(float time)
    {
        currState = STATE.READY;

        updateDelegate = UpdateMoveExhale;
        timer = time;
    }

    /// <summary>
    /// Builds both splines, captures the base scale and places claude at the start of theLine.
    /// waypoints must have at least one entry for points[0], and claude must be assigned.
    /// </summary>
    void Awake()
    {
        theLine = new VectorLine("ClaudeLine", new Vector3[10], null, 0, LineType.Continuous, Joins.Weld);
        Vector3[] points = new Vector3[waypoints.Length];
        for (int i = 0; i < waypoints.Length; i++)
            points[i] = waypoints[i].position;
        theLine.MakeSpline(points);

        targetMove = points[0];

        gameLine = new VectorLine("ClaudeLine", new Vector3[10], null, 0, LineType.Continuous, Joins.Weld);
        points = new Vector3[gameWaypoints.Length];
        for (int i = 0; i < gameWaypoints.Length; i++)
            points[i] = gameWaypoints[i].position;
        gameLine.MakeSpline(points);

        // Captured before any phase lerps localScale, so both scales come from the untouched size.
        inhaleScale = claude.transform.localScale;
        exhaleScale = inhaleScale * exhaleScaleTo;

        Reset();
    }

    void Update()
    {
        if (updateDelegate != null)
            updateDelegate();

        if (updateMovement != null)
            updateMovement();
    }

    /// <summary>
    /// Records the remaining timer as the total duration, then maps elapsed time onto 0 to 0.5.
    /// With 2 s given and 1.5 s left, the fraction is 0.5 × (1 − 0.75) = 0.125.
    /// </summary>
    protected void UpdateMoveIn()
    {
        if (currState != STATE.MOVEIN)
        {
            currState = STATE.MOVEIN;

            currFracPos = 0;
            updateMovement = UpdateMovement;

            startTime = timer;

            // Keeps the later timer / startTime division away from zero when a duration of zero or
            // less is passed.
            if (startTime <= 0) startTime = 0.1f;
        }

        timer -= Time.deltaTime;
        // Clamping keeps the fraction from overshooting 0.5 on the last frame.
        if (timer < 0) timer = 0;

        currFracPos = 0.5f * (1 - timer / startTime);

        targetMove = theLine.GetPoint3D01(currFracPos);

        if (timer <= 0)
            updateDelegate = null;
    }

    /// <summary>
    /// Covers 0.5 to 1 of theLine, so halfway through the time gives 0.75. On finishing it calls
    /// Reset, which snaps claude back to the start of theLine and stops movement.
    /// </summary>
    protected void UpdateMoveOut()
    {
        if (currState != STATE.MOVEOUT)
        {
            currState = STATE.MOVEOUT;

            currFracPos = 0.5f;
            updateMovement = UpdateMovement;

            startTime = timer;

            if (startTime <= 0) startTime = 0.1f;
        }

        timer -= Time.deltaTime;
        if (timer < 0) timer = 0;

        currFracPos = 0.5f + 0.5f * (1 - timer / startTime);

        targetMove = theLine.GetPoint3D01(currFracPos);

        if (timer <= 0)
        {
            updateDelegate = null;
            currState = STATE.READY;

            Reset();
        }
    }

    /// <summary>
    /// Runs gameLine backward from 1 to 0 while growing from exhaleScale to inhaleScale. With
    /// startTime 2 and 0.5 s left, frac is 0.25: the target sits at 0.25 and the scale lerp uses
    /// 0.75. At the end Reset(true) snaps claude to gameLine's start.
    /// </summary>
    protected void UpdateMoveInhale()
    {
        if (currState != STATE.MOVE_INHALE)
        {
            currState = STATE.MOVE_INHALE;

            currFracPos = 1f;
            updateMovement = UpdateMovement;

            startTime = timer;

            if (startTime <= 0) startTime = 0.1f;
        }

        timer -= Time.deltaTime;
        if (timer < 0) timer = 0;

        float frac = timer/startTime;
        currFracPos = frac;

        targetMove = gameLine.GetPoint3D01(currFracPos);

        claude.transform.localScale = Vector3.Lerp(exhaleScale, inhaleScale, 1-frac);

        if (timer <= 0)
        {
            updateDelegate = null;
            currState = STATE.READY;

            Reset(true);
        }
    }

    /// <summary>
    /// Sets the fraction from 0 to 1 along gameLine while shrinking toward exhaleScale, but
    /// installs UpdateFollowBoat, which steers by the boat and ignores targetMove. The follow
    /// delegate stays installed after the timer runs out.
    /// </summary>
    protected void UpdateMoveExhale()
    {
        if (currState != STATE.MOVE_EXHALE)
        {
            currState = STATE.MOVE_EXHALE;

            currFracPos = 0;
            updateMovement = UpdateFollowBoat;

            startTime = timer;

            if (startTime <= 0) startTime = 0.1f;
        }

        timer -= Time.deltaTime;
        if (timer < 0) timer = 0;

        float frac = timer/startTime;
        currFracPos = 1 - frac;

        targetMove = gameLine.GetPoint3D01(currFracPos);

        claude.transform.localScale = Vector3.Lerp(inhaleScale, exhaleScale, 1-frac);

        if (timer <= 0)
        {
            updateDelegate = null;
            currState = STATE.READY;
        }
    }

    /// <summary>
    /// Only counts down. The animator and effect flags set in StartInhale are cleared through
    /// StopInhale when time runs out.
    /// </summary>
    protected void UpdateInhale()
    {
        if (currState != STATE.INHALE)
        {
            currState = STATE.INHALE;
        }

        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            updateDelegate = null;
            StopInhale();
        }
    }

    protected void UpdateExhale()
    {
        if (currState != STATE.EXHALE)
        {
            currState = STATE.EXHALE;
        }

        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            updateDelegate = null;
            StopExhale();
        }
    }

    /// <summary>
    /// Lerps by moveLerpSpd × deltaTime of the remaining gap, e.g. 10 × 0.016 = 0.16 per frame.
    /// When that step is shorter than minSpeed × deltaTime, it moves by that fixed minimum instead,
    /// so the target is reached in finite time.
    /// </summary>
    protected void UpdateMovement()
    {
        if (claude == null)
        {
            updateMovement = null;
            return;
        }

        //update and check the range
        Vector3 newPos = Vector3.Lerp(claude.transform.position, targetMove, moveLerpSpd * Time.deltaTime);
        float minStep = minSpeed * Time.deltaTime;

        if ((newPos - claude.transform.position).sqrMagnitude < minStep * minStep)
            claude.transform.position = Vector3.MoveTowards(claude.transform.position, targetMove, minStep);
        else
            claude.transform.position = newPos;

        //check if we want to stop
        if (currState == STATE.READY || currState == STATE.INHALE)
        {
            // A squared distance of 0.0001 means within 0.01 units. In states other than READY and
            // INHALE, movement keeps running.
            if ((claude.transform.position - targetMove).sqrMagnitude < 0.0001f)
            {
                updateMovement = null;
                claude.transform.position = targetMove;
            }
        }
    }

    /// <summary>
    /// Tracks the boat's x at a fixed y of −8 and z of 0. The lerp runs at half speed scaled by
    /// GlobalSettings.moveTimescale, but the minimum step is not scaled.
    /// </summary>
    protected void UpdateFollowBoat()
    {
        if (claude == null)
        {
            updateMovement = null;
            return;
        }

        Vector3 target = Vector3.down * 8 + Vector3.right * boat.transform.position.x;

        Vector3 newPos = Vector3.Lerp(claude.transform.position, target, 0.5f * moveLerpSpd 
                                                    * Time.deltaTime
                                                    * GlobalSettings.moveTimescale);
        float minStep = minSpeed * Time.deltaTime;

        if ((newPos - claude.transform.position).sqrMagnitude < minStep * minStep)
            claude.transform.position = Vector3.MoveTowards(claude.transform.position, target, minStep);
        else
            claude.transform.position = newPos;
    }


}
