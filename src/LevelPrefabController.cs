/*
 * Drives one level-select entry: it shows or hides the lock overlay, stars and score bar according
 * to the unlocked state, and fills them from saved progress. SetUnlocked stores the state and
 * refreshes the display, optionally with fade or unlock animations. Start refreshes without
 * animation and writes the cost label. Every frame, each child parallax scroller receives the
 * entry's x position.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPrefabController : MonoBehaviour {

    public int backgroundIdx;
    public string levelId;
    public string levelToLoad;

    public int unlockCost;
	public GameObject lockedPrefab;

    public int maxScore;
    public SpriteRenderer[] stars;
    public Sprite starOnSprite;
    public CoinBar scoreBar;
    public Text scoreText;
    public Text costText;

    protected bool unlocked;
    protected int rating;
    protected int hiScore;
    protected ParalaxScrolling[] scrollers;


    public void SetUnlocked(bool unlocked, bool doAnimation = true) {
        this.unlocked = unlocked;
        InitRatingHiScore(doAnimation);

        if (lockedPrefab == null) {
            return;
        }

        // With an animated unlock, lockedPrefab is not deactivated here; only its
        // AnimatorTriggerer is started, if it has one. Otherwise the overlay is active exactly
        // while the entry is locked.
        if (unlocked && doAnimation) {
            // Unlock animation
            if (lockedPrefab.GetComponent<AnimatorTriggerer>() != null) {
                lockedPrefab.GetComponent<AnimatorTriggerer>().TriggerStart();
            }
        } else {
            lockedPrefab.SetActive(!unlocked);
        }
    }

    public void SetActive(bool val = true) {
        gameObject.SetActive(val);
    }

    void Start() {
        // Passing true also collects scrollers under children that are currently inactive.
        scrollers = GetComponentsInChildren<ParalaxScrolling>(true);
        InitRatingHiScore(false);
        if (costText != null) {
            costText.text = ": " + unlockCost;
        }
        

    }

    void Update() {
        if (scrollers != null) {
            foreach (ParalaxScrolling paralax in scrollers) {
                paralax.UpdateParalaxScrolling(transform.position.x);
            }
        }
    }

	protected void InitRatingHiScore(bool doAnim = false) {
        if (stars != null && starOnSprite != null && stars.Length > 0) {
            // The fade plays only on the change from hidden to unlocked, judged by the first
            // star's active state before SetActive changes it.
            bool animateStars = unlocked && !stars[0].gameObject.activeSelf;
            for (int i = 0; i < stars.Length; i++) {
                stars[i].gameObject.SetActive(unlocked);

                if (animateStars && doAnim) {
                    stars[i].GetComponent<FadeMeInOut>().FadeIn(1.5f, true);
                }
            }
        }
        

        if (scoreBar != null) {
            bool animateBar = unlocked && !scoreBar.gameObject.activeSelf;
            scoreBar.gameObject.SetActive(unlocked);
            if (animateBar && doAnim) {
                FadeMeInOut[] fadeMe = scoreBar.GetComponentsInChildren<FadeMeInOut>();
                foreach (FadeMeInOut f in fadeMe) {
                    f.FadeIn(1.5f, true);
                }
            }
        }

        // Locked entries keep their previous rating and hiScore, and only unlocked entries read
        // saved progress.
        if (!unlocked) {
            return;
        }

        rating = LevelProgressionManager.GetLevelRating(levelId);
        hiScore = LevelProgressionManager.GetLevelHiScore(levelId);

        if (stars != null && starOnSprite != null) {
            for (int i = 0; i < stars.Length; i++) {
                // For example, a rating of 2 with three stars lights stars 0 and 1. Sprites are
                // never switched back to off here.
                if (i < rating) {
                    stars[i].sprite = starOnSprite;
                }
            }
        }

        if (scoreText != null) {
            scoreText.text = string.Empty + hiScore;
        }

        // A maxScore of 0 skips the bar, so there is no division by zero. For example, a hiScore
        // of 150 with a maxScore of 200 sets 0.75.
        if (scoreBar != null && maxScore != 0) {
            scoreBar.SetFrac((float)hiScore / (float)maxScore);
        }
    }
}
