/*
 * Drives a horizontally scrolling level-select strip. Level prefabs, plus an optional
 * feedback-form entry, are instantiated one per frame as children spaced levelWidth apart. Pan,
 * flick and release input from the PlayerTouchController moves a target position that Update eases
 * toward, while a boat marker, padlock, page pips and background sets follow the current index.
 * Once movement stops, the play and tutorial buttons and the padlock state are refreshed, and
 * buttons can start the level, buy it with stars or open a survey. A static instance lets other
 * scenes lock scrolling or remove the feedback entry after feedback is given.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelSelectController : MonoBehaviour
{
    public PlayerTouchController ptc;
    /// <summary>
    /// Both prompt flags are static, so they outlive scene reloads; showFeedbackPrompt is set
    /// elsewhere and read once in CheckPromptFeedback.
    /// </summary>
    public static bool hasShownPrompt = false;
    public static bool showFeedbackPrompt = false;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only when it still points to this object, so the
    /// static helpers become no-ops when no level select is alive.
    /// </summary>
    public static LevelSelectController lsc = null;

    public GameObject[] boatSelections;
    public GameObject[] backgroundSelections;

    public GameObject[] levelSelectionPrefabs;

    public GameObject btnPlay;
    public GameObject btnTutorial = null;

    public GameObject boat;

    public AnimatorTriggerer padlock = null;
    public GameObject padlockCanUnlock = null;

    public Text costText = null;

    public GameObject feedbackFormLevel = null;
    /// <summary>
    /// Index at which feedbackFormLevel is inserted into the level list; it is compared against
    /// currLevelIdx to tell whether the survey entry is selected.
    /// </summary>
    public int feedbackFormPos = 2;

    public int GAD7Pos = 0;

    public GameObject pipPos;
    public GameObject pipPrefab;
    public float maxPipInterval = 0.8f;
    public GameObject fingerSwipeAnimatic = null;

    public PromptController swipePrompt = null;
    public PromptController doFeedbackPrompt = null;

    public float lerpSpeed = 5f;
    public float minLerpSpeed = 1f;

    public float boatLerpSpeed = 1f;
    public float boatMaxSpeed = 1f;
    public float boatMinSpeed = 0.1f;

    /// <summary>
    /// World distance between neighbouring level entries; it is used for layout, scroll targets,
    /// the release threshold and the boat target.
    /// </summary>
    public float levelWidth = 4.26f;

    protected bool swipePromptShown = false;
    /// <summary>
    /// Seconds of idle time, counted only while the swipe hint is eligible, before the finger-swipe
    /// animation appears.
    /// </summary>
    protected float swipePromptTimer = 6f;

    /// <summary>
    /// True once the strip has reached targetPos with no drag in progress; most buttons ignore
    /// input until then.
    /// </summary>
    protected bool settled = true;
    protected List<SpriteRenderer> pips = null;
    protected GameObject feedbackFormGO = null;
    protected Vector3 padlockTargetPos = Vector3.zero;
    protected Vector3 boatTargetPos = Vector3.zero;
    /// <summary>
    /// Accumulated drag distance of the current pan gesture; OnRelease compares it with half a
    /// level width to decide whether to change level.
    /// </summary>
    protected float boatXOffSet = 0f;

    protected Vector3 targetPos = Vector3.zero;
    protected float currXOffset = 0f;
    protected int currLevelIdx = 0;
    protected GameObject[] loadedLevels = null;
    protected bool allLoaded = false;

    protected int currBGIdx = 0;

    protected bool lockScrolling = false;
    /// <summary>
    /// Blocks buttons for one second after loading finishes and for two seconds after a purchase;
    /// it only counts down once allLoaded is true.
    /// </summary>
    protected float waitInputTimer = 1f;
    /// <summary>
    /// When set, the end of the post-purchase wait calls OnBtnPlay by itself, so buying a level
    /// then starts it.
    /// </summary>
    protected bool tapAndPlay = false;

    /// <summary>
    /// Set by GoToLevel and cleared at the end of every Update, so a flick and a release handled in
    /// the same frame cannot move two levels.
    /// </summary>
    protected bool flicking = false;

    public static void LockScrolling(bool val)
    {
        if (lsc == null)
            return;

        lsc.lockScrolling = val;
    }

    public static void DoneFeedback()
    {
        if (lsc == null)
            return;

        lsc.ConsolidateLevels();
    }

    public void OnBtnDoFeedback()
    {
        SurveyStuffAndMailchimp.StartGiveFeedback();
    }

    public void OnBtnPlay()
    {
        if (lockScrolling)
            return;

        // loadedLevels is allocated before the first yield of the loading coroutine, but its slots
        // stay null until each level is instantiated.
        if (!settled || currLevelIdx < 0 || currLevelIdx >= loadedLevels.Length 
            || loadedLevels[currLevelIdx] == null)
            return;

        // The survey entry only exists while feedback is pending, so both the index and the object
        // are checked.
        if (currLevelIdx == feedbackFormPos && loadedLevels[currLevelIdx] == feedbackFormGO)
        {
            SurveyStuffAndMailchimp.StartGiveFeedback();
            return;
        }

        // The questionnaire check comes before the input wait, so this entry responds even while
        // waitInputTimer is running.
        if (currLevelIdx == GAD7Pos)
        {
            GAD7Questionairre.StartGiveFeedback();
            return;
        }

        if (waitInputTimer > 0f)
            return;

        LevelPrefabController lpc = loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>();

        if (lpc == null)
            return;

        string id = lpc.levelId;

        // A locked level is bought instead of played. If the purchase succeeds, tapAndPlay makes
        // UpdateWaitInputTimer call this method again after 2 s, and that call finds the level
        // unlocked and loads it.
        if (!LevelProgressionManager.IsLevelUnlocked(id))
        {            
            OnBtnBuyLevel();

            if (LevelProgressionManager.IsLevelUnlocked(id))
            {
                waitInputTimer = 2f;
                tapAndPlay = true;
            }

            return;
        }

        string levelName = lpc.levelToLoad;

        // A level entry whose scene name is "Tutorial" goes through OnBtnTutorial. A "Calibrate"
        // entry sets a static flag before loading.
        if (levelName == "Tutorial")
        {
            OnBtnTutorial();
            return;
        }
        else if (levelName == "Calibrate")
            CalibrateController.skipTutorial = true;

        SceneLoader.LoadScene(levelName);
    }

    public void OnBtnBuyLevel()
    {
        if (!settled || currLevelIdx < 0 || currLevelIdx >= loadedLevels.Length
            || loadedLevels[currLevelIdx] == null)
            return;

        if (waitInputTimer > 0f)
            return;

        LevelPrefabController lpc = loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>();

        // lpc is used without a null check here, unlike in OnBtnPlay, so every entry reachable
        // here is expected to carry a LevelPrefabController.
        string id = lpc.levelId;

        if (!LevelProgressionManager.IsLevelUnlocked(id))
        {
            TryBuyCurrLevel(lpc);
        }
    }

    public void OnBtnCalibrate()
    {
        if (!settled || currLevelIdx < 0 || currLevelIdx >= loadedLevels.Length
            || loadedLevels[currLevelIdx] == null)
            return;

        if (waitInputTimer > 0f)
            return;

        SceneLoader.LoadScene("NewOpening");
    }

    public void OnBtnTutorial()
    {
        if (!settled || currLevelIdx < 0 || currLevelIdx >= loadedLevels.Length
            || loadedLevels[currLevelIdx] == null)
            return;

        if (waitInputTimer > 0f)
            return;

        SceneLoader.LoadScene("NewOpening");
    }    

    /// <summary>
    /// A flick moves exactly one level against the swipe direction: a leftward flick (negative x)
    /// advances to the next index. The pan offset is discarded so DoSettled can settle afterwards.
    /// </summary>
    public void OnFlickHorizontal()
    {
        if (flicking)
            return;

        currXOffset = 0f;

        if (ptc.FlickScreenDelta().x < 0f)
        {
            GoToLevel(currLevelIdx + 1);
        }
        else
        {
            GoToLevel(currLevelIdx - 1);
        }

        if (swipePrompt != null)
        {
            swipePrompt.HidePrompt();
            // Any interaction permanently stops the swipe hint timer for this instance.
            swipePromptShown = true;
        }

        if (fingerSwipeAnimatic != null)
            fingerSwipeAnimatic.SetActive(false);
    }

    protected void OnPan()
    {
        if (lockScrolling)
            return;

        // The drag is only applied to the strip while it would not pull past either end. At index
        // 0 a rightward drag, or at the last index a leftward drag, resets the offset instead.
        currXOffset += ptc.WorldDeltaPos().x;

        if (currXOffset > 0f && currLevelIdx == 0)
        {
            currXOffset = 0f;
        }
        else if (currXOffset < 0f && currLevelIdx >= loadedLevels.Length - 1)
        {
            currXOffset = 0f;
        }
        else
        {
            targetPos.x += ptc.WorldDeltaPos().x;
            // The boat moves opposite to the strip, scaled by this object's x scale, so it tracks
            // the level under it in its own local space.
            boatTargetPos.x -= ptc.WorldDeltaPos().x * this.transform.localScale.x;
        }
               

        DoFlipBoat();

        if (swipePrompt != null)
        {
            swipePrompt.HidePrompt();
            swipePromptShown = true;
        }

        if (fingerSwipeAnimatic != null)
            fingerSwipeAnimatic.SetActive(false);
    }

    protected void OnRelease()
    {
        if (flicking)
            return;

        // The drag must exceed half a level width to change level. With levelWidth 4.26, a drag
        // left past -2.13 advances to the next level, and anything shorter snaps back to the
        // current one.
        if (currXOffset < -levelWidth * 0.5f)
        {
            GoToLevel(currLevelIdx + 1);
        }
        else if (currXOffset > levelWidth * 0.5f)
        {
            GoToLevel(currLevelIdx - 1);
        }
        else
        {
            targetPos.x = -currLevelIdx * levelWidth;
        }

        currXOffset = 0f;

        boatTargetPos.x = currLevelIdx * levelWidth * this.transform.localScale.x;
        DoFlipBoat();
    }


    /// <summary>
    /// Sets the new index and its scroll target, limits active levels to the travelled span,
    /// cross-fades backgrounds and boats when the background set changes, updates the cost text and
    /// pips, and with doScrolling false snaps straight into place. Out-of-range indices are
    /// ignored.
    /// </summary>
    protected void GoToLevel(int level, bool doScrolling = true)
    {
        if (lockScrolling)
            return;

        if (level < 0 || level >= loadedLevels.Length)
            return;

        int oldLevel = currLevelIdx;

        currLevelIdx = level;
        targetPos.x = -currLevelIdx * levelWidth;

        int rangeMin = 0;
        int rangeMax = 0;

        // The active span runs from one before the lower index to one after the higher. Moving
        // from 2 to 5 keeps 1 through 6 active so every level passed while scrolling stays
        // visible, and all others are disabled.
        if (oldLevel > currLevelIdx)
        {
            rangeMin = currLevelIdx - 1;
            rangeMax = oldLevel + 1;
        }
        else
        {
            rangeMin = oldLevel - 1;
            rangeMax = currLevelIdx + 1;
        }

        //deactivate the rest
        for (int i = 0; i < loadedLevels.Length; ++i)
        {
            if(i >= rangeMin && i <= rangeMax && loadedLevels[i] != null)
                loadedLevels[i].SetActive(true);
            else if (loadedLevels[i] != null)
            {
                loadedLevels[i].SetActive(false);
            }
        }

        if (loadedLevels[currLevelIdx] != null && loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>() != null)
        {
            int bgIdx = loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>().backgroundIdx;

            // Backgrounds only swap when the new level uses a different backgroundIdx. The old set
            // and its boat fade out over 1 s, and the new ones are activated and fade in over 0.5
            // s.
            if(backgroundSelections != null && backgroundSelections.Length > bgIdx
                && backgroundSelections[bgIdx] != null && currBGIdx != bgIdx)
            {
                if(backgroundSelections[currBGIdx] != null)
                {
                    FadeMeInOut[] fmiosOut = backgroundSelections[currBGIdx].GetComponentsInChildren<FadeMeInOut>(true);

                    foreach(FadeMeInOut fmio in fmiosOut)
                    {
                        fmio.FadeOut(1f);
                    }
                }

                //fade out the boat as well
                if(boatSelections != null && boatSelections.Length > currBGIdx)
                {
                    FadeMeInOut[] fmiosOut = boatSelections[currBGIdx].GetComponentsInChildren<FadeMeInOut>(true);

                    foreach(FadeMeInOut fmio in fmiosOut)
                    {
                        fmio.FadeOut(1f);
                    }
                }

                currBGIdx = bgIdx;

                FadeMeInOut[] fmios = backgroundSelections[currBGIdx].GetComponentsInChildren<FadeMeInOut>(true);

                backgroundSelections[currBGIdx].SetActive(true);

                foreach(FadeMeInOut fmio in fmios)
                {
                    fmio.FadeIn(0.5f);
                }

                if(boatSelections != null && boatSelections.Length > currBGIdx)
                {
                    boatSelections[currBGIdx].SetActive(true);

                    fmios = boatSelections[currBGIdx].GetComponentsInChildren<FadeMeInOut>(true);

                    foreach(FadeMeInOut fmio in fmios)
                    {
                        fmio.FadeIn(0.5f);
                    }
                }
            }

            //set cost text
            if(padlock != null && costText != null 
                && !LevelProgressionManager.IsLevelUnlocked(loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>().levelId))
            {
                // The cost text is only refreshed for locked levels; unlocked levels leave the
                // previous text in place.
                costText.text = ": " + loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>().unlockCost;
            }
        }

        boatTargetPos.x = currLevelIdx * levelWidth * this.transform.localScale.x;
        DoFlipBoat();

        // Used for the initial placement after loading, so the strip starts on the target level
        // without an animated scroll. DoSettled(false) resets the settled state so that
        // UpdateMovement settles it again.
        if (!doScrolling)
        {
            transform.position = targetPos;
            DoSettled(false);
        }

        if(pips != null)
        {
            Color c; 
            for(int i = 0; i < pips.Count; ++i)
            {
                c = pips[i].color;

                if(i != currLevelIdx)
                {
                    // The current level's pip is fully opaque and the others are half transparent.
                    c.a = 0.5f;
                }
                else
                {
                    c.a = 1f;
                }

                pips[i].color = c;
            }
        }

        flicking = true;
    }

    private void OnDestroy()
    {
        if(lsc == this)
        {
            lsc = null;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        lsc = this;
    }

    void Start()
    {
        // PlayerTouchController callbacks are registered here. The loading coroutine runs
        // synchronously up to its first yield, so loadedLevels is allocated before Start returns.
        PlayerMetaData.FirstTimeDone();

        ptc.AddReleaseDelegate(OnRelease);
        ptc.AddPanDelegate(OnPan);
        ptc.AddFlickDelegate(OnFlickHorizontal);

        StartCoroutine(AsycnLoadLevels());

        if (boat != null)
        {
            boatTargetPos = boat.transform.position;
        }

        // Registers every level id and unlocks free levels before the coroutine instantiates them
        // on later frames and reads their unlocked state.
        InitLockedLevels();

        // Starts the padlock raised to y 10 until the first settle lowers it to the origin.
        padlockTargetPos.y = 10f;

        float calInhTime = PlayerPrefs.GetFloat("calibratedInhaleTime", 2.5f);
        BreathingCalculator.SetCalibratedTime(calInhTime);

        CheckPromptFeedback();
    }

    
    void Update()
    {
        UpdateMovement();
        UpdateBoat();
        UpdatePadlock();

        UpdateSwipePromptTimer();
        UpdateWaitInputTimer();

        flicking = false;
    }

    /// <summary>
    /// Eases toward targetPos with a minimum speed. With lerpSpeed 5 and a 0.02 s frame, each step
    /// covers 10% of the remaining gap, and once that step drops below minLerpSpeed × 0.02 it moves
    /// at that fixed rate instead, so the position reaches targetPos exactly and settles.
    /// </summary>
    protected void UpdateMovement()
    {
        if (transform.position == targetPos)
        {
            DoSettled(true);
            return;
        }

        Vector3 pos = Vector3.Lerp(transform.position, targetPos, lerpSpeed * Time.deltaTime);

        if (Vector3.Distance(pos, transform.position) < minLerpSpeed * Time.deltaTime)
            pos = Vector3.MoveTowards(transform.position, targetPos, minLerpSpeed * Time.deltaTime);

        transform.position = pos;

        DoSettled(false);
    }

    protected void DoSettled(bool val)
    {
        if (settled == val)
            return;

        // Settling is refused while a drag offset is pending, so buttons stay hidden until the
        // finger lifts and the offset resets.
        if (val && currXOffset != 0f)
            return;

        settled = val;

        if (btnTutorial != null)
            btnTutorial.SetActive(settled);

        if(btnPlay != null)
            btnPlay.SetActive(settled);

        if (val)
        {
            padlockTargetPos = Vector3.zero;
        }
        else
        {
            padlockTargetPos.y = 10f;
        }

        // Reads the current level even before levels are loaded; callers reach this from
        // UpdateMovement and GoToLevel.
        LevelPrefabController lpc = loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>();

        if (settled)
        {
            //show padlock or not
            if (LevelProgressionManager.IsLevelUnlocked(lpc.levelId))
            {
                padlock.gameObject.SetActive(false);
            }
            else
            {
                padlock.gameObject.SetActive(true);

                padlock.TriggerEnd();

                //check if can unlock
                if(padlockCanUnlock != null)
                {
                    // padlockCanUnlock shows whether the player's stars cover the unlock cost.
                    if(lpc.unlockCost <= PlayerMetaData.GetStars())
                    {
                        padlockCanUnlock.SetActive(true);
                    }
                    else
                    {
                        padlockCanUnlock.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps the boat's x scale positive while its target lies to the right of it and negative
    /// while it lies to the left, flipping only when the sign disagrees. An equal position never
    /// flips it.
    /// </summary>
    protected void DoFlipBoat()
    {
        if (boat == null)
            return;

        //dont really care for initial position cases
        if (boatTargetPos.x >= boat.transform.localPosition.x)
        {
            if (boat.transform.localScale.x > 0f)
                return;
        }

        if (boatTargetPos.x <= boat.transform.localPosition.x)
        {
            if (boat.transform.localScale.x < 0f)
                return;
        }

        Vector3 scale = boat.transform.localScale;
        scale.x *= -1f;
        boat.transform.localScale = scale;
    }

    protected void UpdateBoat()
    {
        if (boat == null)
            return;

        // The lerp step is clamped between boatMinSpeed and boatMaxSpeed units per second, so long
        // jumps travel at a capped speed and short ones still finish.
        Vector3 pos = Vector3.Lerp(boat.transform.localPosition, boatTargetPos, boatLerpSpeed * Time.deltaTime);

        if (Vector3.Distance(pos, boat.transform.localPosition) < boatMinSpeed * Time.deltaTime)
            pos = Vector3.MoveTowards(boat.transform.localPosition, boatTargetPos, boatMinSpeed * Time.deltaTime);
        else if (Vector3.Distance(pos, boat.transform.localPosition) > boatMaxSpeed * Time.deltaTime)
            pos = Vector3.MoveTowards(boat.transform.localPosition, boatTargetPos, boatMaxSpeed * Time.deltaTime);

        boat.transform.localPosition = pos;
    }

    protected IEnumerator AsycnLoadLevels()
    {
        int newestUnlocked = 0;

        List<GameObject> loadList = new List<GameObject>(levelSelectionPrefabs);

        // The survey entry is only inserted while feedback has not been given, which shifts every
        // later level up one index.
        if(!SurveyStuffAndMailchimp.HasGivenFeedback() && feedbackFormLevel != null)
        {
            loadList.Insert(feedbackFormPos, feedbackFormLevel);
        }

        loadedLevels = new GameObject[loadList.Count];

        yield return null;

        bool levelUnlocked = false;

        for (int i = 0; i < loadList.Count; ++i)
        {
            // One level is instantiated per frame to spread the loading cost; each is placed at i
            // × levelWidth in local space.
            GameObject levelGO = (GameObject)Instantiate(loadList[i]);
            loadedLevels[i] = levelGO;
            
            levelGO.transform.parent = this.transform;
            
            Vector3 pos = levelGO.transform.localPosition;
            pos.x = i * levelWidth;
            pos.y = 0f;
            
            levelGO.transform.localPosition = pos;

            levelUnlocked = false;

            LevelPrefabController lpc = levelGO.GetComponent<LevelPrefabController>();

            if(lpc != null)
            {
                levelUnlocked = LevelProgressionManager.IsLevelUnlocked(lpc.levelId);
                lpc.SetUnlocked(levelUnlocked, false);
            }

            if (loadList[i] == feedbackFormLevel)
            {
                feedbackFormGO = levelGO;
            }
            else if (levelUnlocked && newestUnlocked < i && i != feedbackFormPos)
            {
                newestUnlocked = i;
            }

            yield return null;
        }

        allLoaded = true;

        InitPips();

        GoToLevel(newestUnlocked, false);

        // If nothing past index 1 is unlocked, the view scrolls on from the snapped position to
        // index 2.
        if (newestUnlocked <= 1)
        {
            newestUnlocked = 2;
            GoToLevel(newestUnlocked);
        }

        yield return null;
    }

    /// <summary>
    /// Collects each prefab's id and cost and registers them with LevelProgressionManager. Any
    /// level costing zero or less is unlocked, and this includes slots with a missing prefab or
    /// controller, whose cost stays 0.
    /// </summary>
    protected void InitLockedLevels()
    {
        if (levelSelectionPrefabs == null)
            return;

        string[] ids = new string[levelSelectionPrefabs.Length];
        int[] costs = new int[levelSelectionPrefabs.Length];

        for (int i = 0; i < levelSelectionPrefabs.Length; ++i)
        {
            if (levelSelectionPrefabs[i] == null)
                continue;

            LevelPrefabController lpc = levelSelectionPrefabs[i].GetComponent<LevelPrefabController>();

            if (lpc == null)
                continue;

            ids[i] = lpc.levelId;
            costs[i] = lpc.unlockCost;
        }

        //now init lpc
        LevelProgressionManager.InitLevelunlocked(ids);

        for (int i = 0; i < costs.Length; ++i)
        {
            if (costs[i] <= 0)
                LevelProgressionManager.SetLevelUnlocked(ids[i], true);
        }
    }

    /// <summary>
    /// Returns true without charging if the level is already unlocked. Otherwise it attempts the
    /// purchase, updates the level's visuals only if it is the one on screen, and plays the padlock
    /// open animation on success or the closed one on failure.
    /// </summary>
    protected bool TryBuyCurrLevel(LevelPrefabController lpc)
    {
        if (lpc == null || lpc.levelId == string.Empty)
            return false;

        if (LevelProgressionManager.IsLevelUnlocked(lpc.levelId))
            return true;

        bool success = LevelProgressionManager.TryUnlockLevel(lpc.levelId, lpc.unlockCost);

        //update visuals
        LevelPrefabController currlpc = loadedLevels[currLevelIdx].GetComponent<LevelPrefabController>();

        if(lpc == currlpc)
            currlpc.SetUnlocked(success);

        if (padlock != null)
        {
            if (success)
            {
                padlock.TriggerStart();

                if(padlockCanUnlock != null)
                    padlockCanUnlock.SetActive(false);
            }
            else
                padlock.TriggerEnd();
        }

        return success;
    }

    protected void UpdatePadlock()
    {
        if (padlock == null)
            return;

        // The padlock eases at 5 × deltaTime of the remaining distance per frame. When that step
        // falls under 1 unit it moves a fixed 1 unit toward the target instead.
        if (padlockTargetPos == padlock.transform.position)
            return;

        float minSpeed = 1f;

        Vector3 pos = Vector3.Lerp(padlock.transform.position, padlockTargetPos, Time.deltaTime * 5f);

        if (Vector3.Magnitude(pos - padlock.transform.position) < minSpeed)
            padlock.transform.position = Vector3.MoveTowards(padlock.transform.position, padlockTargetPos, minSpeed);
        else
            padlock.transform.position = pos;

    }

    /// <summary>
    /// Removes the survey entry once feedback is done. The remaining levels are repacked at count ×
    /// levelWidth, extra pips are trimmed, and GoToLevel re-targets the current index, which now
    /// refers to the repacked list. The form object is then detached and destroyed.
    /// </summary>
    protected void ConsolidateLevels()
    {
        if (loadedLevels == null)
            return;

        if (feedbackFormGO == null)
            return;        

        List<GameObject> levelListNoFeedback = new List<GameObject>();

        int count = 0;
        Vector3 pos;

        foreach (GameObject level in loadedLevels)
        {
            if (level == feedbackFormGO)
                continue;

            levelListNoFeedback.Add(level);

            pos = level.transform.localPosition;
            pos.x = count * levelWidth;
            pos.y = 0;
            level.transform.localPosition = pos;

            count++;
        }

        loadedLevels = levelListNoFeedback.ToArray();

        // Only steps the index back when it fell off the end of the shorter list.
        if (currLevelIdx >= levelListNoFeedback.Count)
            currLevelIdx--;

        DoSettled(false);

        if(pips != null)
        {
            while(pips.Count > loadedLevels.Length)
            {
                Destroy(pips[pips.Count - 1]);
                pips.RemoveAt(pips.Count - 1);
            }
        }

        GoToLevel(currLevelIdx);

        feedbackFormGO.transform.parent = null;
        Destroy(feedbackFormGO);
    }

    protected void InitPips()
    {
        if (pips == null)
            pips = new List<SpriteRenderer>();

        if (pipPrefab == null)
            return;

        if (pipPos == null)
            pipPos = this.gameObject;

        int numPips = loadedLevels.Length;
        // Pip spacing is 9 divided by the level count, but never below maxPipInterval. For 10
        // levels it is 0.9, centred so the first pip sits 4.05 left of pipPos; for 20 levels 0.45
        // is raised to 0.8.
        float pipXInterval = Mathf.Max(9f / numPips, maxPipInterval);
        float pipStartPos = pipPos.transform.position.x - pipXInterval * (numPips - 1) * 0.5f;

        GameObject go;
        Vector3 pos = pipPos.transform.position;

        for (int i = 0; i < numPips; ++i)
        {
            pos.x = pipStartPos + i * pipXInterval;

            go = (GameObject)GameObject.Instantiate(pipPrefab, pos, pipPrefab.transform.rotation);

            pips.Add(go.GetComponent<SpriteRenderer>());

            go.transform.parent = pipPos.transform;
        }
    }

    protected void UpdateSwipePromptTimer()
    {
        if (lockScrolling || swipePromptShown || fingerSwipeAnimatic == null)
            return;

        // The hint timer pauses while the mailing-list form or the swipe prompt is on screen.
        if (MailingListForm.S_ShowingForm())
            return;

        if (swipePrompt.IsShowing())
            return;

        swipePromptTimer -= Time.deltaTime;

        if (swipePromptTimer > 0f)
            return;

        fingerSwipeAnimatic.SetActive(true);
    }

    protected void UpdateWaitInputTimer()
    {
        if (!allLoaded)
            return;

        if (waitInputTimer <= 0f)
            return;

        waitInputTimer -= Time.deltaTime;

        if (waitInputTimer <= 0f && tapAndPlay)
            OnBtnPlay();
    }

    protected void CheckPromptFeedback()
    {
        if (doFeedbackPrompt == null || !showFeedbackPrompt || hasShownPrompt)
            return;

        // The request flag is consumed even when the prompt is not shown.
        showFeedbackPrompt = false;

        if (SurveyStuffAndMailchimp.HasGivenFeedback())
            return;


        //ShownFeedbackPrompt exist?
        hasShownPrompt = PlayerPrefs.GetInt("ShownFeedbackPrompt", 0) != 0;

        if(!hasShownPrompt)
        {
            doFeedbackPrompt.ShowPrompt();
        }

        PlayerPrefs.SetInt("ShownFeedbackPrompt", 1);

        hasShownPrompt = true;
    }
}
