/*
 * Shows collection progress on a ship. PingGlow takes a 0-to-1 progress value, flashes the shield
 * to full alpha and shrinks it, and Update then lerps the shield back. With a shipSprites list,
 * the sail steps through the sprites while sail2 crossfades toward the next one; without the list,
 * the sail's alpha glows instead. Start chooses the mode by chaining the update delegate.
 */
using UnityEngine;

public class ShipGlowController : MonoBehaviour {
    public GameObject target;
    public SpriteRenderer sail;
    public SpriteRenderer shield;
    public Sprite[] shipSprites;

    // if blending desired
    public SpriteRenderer sail2;

    /// <summary>
    /// currProgress is the latest ping value, progressPerIdx is each sprite's share of progress,
    /// and currProgressFloor is where the current sprite's share begins.
    /// </summary>
    private float currProgress = 0f;
    private float progressPerIdx;
    private float currProgressFloor;

    private Color currSailCol;
    private Color currShieldCol;
    private float currEndAlpha;

    private delegate void DelegateVoid();
    private DelegateVoid updateDelegate;

    public float pingScale = 0.05f;
    public float pingScaleMin = 0.7f;       // to prevent the new sail being so large as to be visible
    public float alphaLerpSpeed = 5f;
    public float shieldLerpSpeed = 5f;
    private float currShieldScale = 1f;

    public GameObject GetTarget()
    {
        return target;
    }

    public void PingGlow(float endAlpha)
    {
        currProgress = endAlpha;
        if (sail != null)
        {
            currSailCol.a = 1f;
        }
        if (shield != null)
        {
            currShieldCol.a = 1f;

            // need de-scale too
            currShieldScale -= pingScale;
            // Each ping shrinks the shield by pingScale down to pingScaleMin; starting from 1,
            // steps of 0.05 reach 0.7 after six pings.
            if (currShieldScale < pingScaleMin)
            {
                currShieldScale = pingScaleMin;
            }
        }
        // The fade-back target sits 0.05 above progress, so even zero progress keeps a faint glow.
        currEndAlpha = endAlpha + 0.05f;

        // blend second sprite in accordingly
        DoShipBlend();
    }

    void Start()
    {
        currEndAlpha = 0.05f;
        if (shield != null)
        {
            currShieldCol = shield.color;
            currShieldCol.a = currEndAlpha;
            shield.color = currShieldCol;
        }

        updateDelegate = UpdateShield;
        // initialize sprites if assigned
        if (shipSprites != null && shipSprites.Length > 0)
        {
            // AssignShipSprites runs before progressPerIdx is set, but progress is still 0, so the
            // result is index 0 with a floor of 0.
            AssignShipSprites();

            // first assign progress per index
            progressPerIdx = 1f / shipSprites.Length;
        }
        else
        {
            // else options for alpha change for just color glowing
            if (sail != null)
            {

                currSailCol = sail.color;
                currSailCol.a = currEndAlpha;
                sail.color = currSailCol;
            }
            updateDelegate += UpdateSailAlpha;
        }
    }

    void Update()
    {
        if (updateDelegate != null)
        {
            updateDelegate();
        }
    }


    protected void UpdateShield()
    {
        if (shield != null && currShieldCol.a != currEndAlpha)
        {
            // Lerp only approaches its target, so values within 0.01 (0.001 for scale) snap to it,
            // which lets the inequality checks stop the updates.
            currShieldCol.a = Mathf.Lerp(currShieldCol.a, currEndAlpha, alphaLerpSpeed * Time.deltaTime);
            if (Mathf.Abs(currShieldCol.a - currEndAlpha) < 0.01f)
            {
                currShieldCol.a = currEndAlpha;
            }
            shield.color = currShieldCol;
        }

        if (shield != null && currShieldScale != 1f)
        {
            currShieldScale = Mathf.Lerp(currShieldScale, 1f, shieldLerpSpeed * Time.deltaTime);
            if (Mathf.Abs(currShieldScale - 1f) < 0.001f)
            {
                currShieldScale = 1f;
            }
            shield.transform.localScale = currShieldScale * Vector3.one;
        }
    }

    protected void UpdateSailAlpha()
    {
        // candidate for lerp
        if (sail != null && currSailCol.a != currEndAlpha)
        {
            currSailCol.a = Mathf.Lerp(currSailCol.a, currEndAlpha, alphaLerpSpeed * Time.deltaTime);
            if (Mathf.Abs(currSailCol.a - currEndAlpha) < 0.01f)
            {
                currSailCol.a = currEndAlpha;
            }
            sail.color = currSailCol;
        }
    }
    protected void AssignShipSprites()
    {
        if(shipSprites == null)
        {
            return;
        }
        // compute currIdx
        int idx = Mathf.FloorToInt(Mathf.Min(currProgress, .999f) * shipSprites.Length);
        sail.sprite = shipSprites[idx];
        // The last sprite has no successor, so sail2 is left unchanged.
        if (idx < shipSprites.Length - 1 && sail2 != null)
        {
            sail2.sprite = shipSprites[idx + 1];
            Color col = sail2.color;
            col.a = 0f;
            sail2.color = col;
        }
        currProgressFloor = idx * progressPerIdx;
    }

    protected void DoShipBlend()
    {
        if(sail2 == null)
        {
            return;
        }

        // percentage between blend one / two
        float progressPercentage = (currProgress - currProgressFloor) / progressPerIdx;
        // if 1, then we need to assign the NEXT ship now
        if(progressPercentage >= 1f)
        {
            AssignShipSprites();
            return;
        }

        // else, adjust alpha accordingly
        Color col = sail2.color;
        col.a = progressPercentage;
        sail2.color = col;
    }
}
