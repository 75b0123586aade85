/*
 * Shows a marker at the player's stored best distance for the current level, and flashes and emits
 * particles once that distance is passed. Start loads the rounded best from PlayerPrefs, fills the
 * texts, and disables the object when there is none. CheckBestInRange is called with the current
 * board. Once the best lies within current distance plus BoardSplineMover.GetYDistance, Update
 * runs UpdatePosition each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LastBestLine : MonoBehaviour
{
    public DistanceCounter distCounter;
    public Text lastBestText;
    public FadeMeInOut highlight;
    public float lastBest;
    public Text startText;
    public Text startTextShadow;
    public ParticleSystem particles;

    protected Transform targetBoard;
    protected float offset;
    protected Vector3 pos;

    protected GlobalSettings.DelegateVoid updateDelegate;

    protected bool doneBest;

    /// <summary>
    /// An empty lvl means the loaded level. A missing key returns 0.
    /// </summary>
    public static float GetLastBest(string lvl="")
    {
        if (lvl == string.Empty)
            lvl = Application.loadedLevelName;

        return PlayerPrefs.GetFloat("lastBest_" + lvl, 0);
    }

    public void CheckBestInRange(Transform currBoard)
    {
        if (doneBest) return;

        float yDist = BoardSplineMover.GetYDistance();

        if (distCounter.GetCurrent() + yDist > lastBest)
        {
            // The distance still to cover: a best of 500 at 480 gives an offset of 20. Each call
            // while in range captures it again.
            offset = lastBest - distCounter.GetCurrent();
            targetBoard = currBoard;
            pos = transform.position;

            updateDelegate = UpdatePosition;
        }
    }

    void Start()
    {
        lastBest = PlayerPrefs.GetFloat("lastBest_" + Application.loadedLevelName, 0);
        lastBest = Mathf.RoundToInt(lastBest);

        if (lastBestText != null) lastBestText.text = lastBest + " m";

        if (startText != null)
        {
            startText.text = "Best: " + lastBest + "m";

            if (startTextShadow != null)
                startTextShadow.text = startText.text;
        }

        // 0 means no record, and doneBest makes CheckBestInRange return at once.
        if (lastBest == 0)
        {
            doneBest = true;
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (updateDelegate != null) updateDelegate();
    }

    /// <summary>
    /// Places the marker at board y + offset − 7. The first frame the current distance reaches the
    /// best, it flashes and emits once. After that it deactivates when it drops below −19.2.
    /// </summary>
    protected void UpdatePosition()
    {
        if (targetBoard == null || lastBest == 0)
        {
            updateDelegate = null;
            transform.position = Vector3.down * 19;
            return;
        }

        pos.x = 0;
        pos.y = targetBoard.position.y + offset - 7;
        transform.position = pos;

        if (!doneBest)
        {
            if (distCounter.GetCurrent() >= lastBest)
            {
                doneBest = true;
                if (highlight != null)
                {
                    highlight.FadeIn(0.1f);
                    highlight.FadeOut(0.5f);
                }

                DoParticles();
            }
        }

        if (doneBest)
        {
            if (transform.position.y < -19.2f)
                gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Zeroes the emitter's local x before emitting 60 particles.
    /// </summary>
    protected void DoParticles()
    {
        if (particles == null) return;

        Vector3 localPos = particles.transform.localPosition;
        localPos.x = 0;
        particles.transform.localPosition = localPos;

        particles.Emit(60);
        
    }
}
