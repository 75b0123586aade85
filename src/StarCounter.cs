/*
 * Shows the player's star total on a UI Text, either directly or through a NumberRunner that
 * animates the count. Another scene can leave the count of just-earned stars in starCountBuffer.
 * Start then shows the total minus that amount, clears the buffer, and one second later
 * RunToCurrent counts up to the real total and spawns the explosion at targetPos. Update polls
 * PlayerMetaData every frame and animates any change.
 */
using UnityEngine;

public class StarCounter : MonoBehaviour
{
    public GameObject explosionPrefab;
    public GameObject targetPos;
    public static int starCountBuffer = 0;

    protected int currStars;

    protected UnityEngine.UI.Text uiText;
    protected NumberRunner numRunner;

    void Awake()
    {
        uiText = GetComponent<UnityEngine.UI.Text>();
        numRunner = GetComponent<NumberRunner>();
    }

    void Start()
    {
        if(targetPos == null)
            targetPos = gameObject;

        if(numRunner != null)
        {
            if(starCountBuffer != 0)
            {
                numRunner.SetNum(PlayerMetaData.GetStars() - starCountBuffer);
                Invoke("RunToCurrent", 1);
                starCountBuffer = 0;
            }
            else
                numRunner.SetNum(PlayerMetaData.GetStars());
        }
        else if(uiText != null)
        {
            uiText.text = "" + PlayerMetaData.GetStars();
        }

        currStars = PlayerMetaData.GetStars();
    }

    void Update()
    {
        UpdateStarNum();
    }

    protected void UpdateStarNum()
    {
        if(currStars == PlayerMetaData.GetStars())
            return;

        currStars = PlayerMetaData.GetStars();

        if(numRunner != null)
        {
            // RunToCurrent supplies the explosion and updates currStars; the shorter 0.5 s run to
            // the same total follows.
            RunToCurrent();
            numRunner.RunNum(PlayerMetaData.GetStars(), 0.5f);
        }
        else if(uiText != null)
        {
            uiText.text = "" + currStars;
        }
    }

    protected void RunToCurrent()
    {
        if(numRunner == null)
            return;

        numRunner.RunNum(PlayerMetaData.GetStars(), 1);

        if(explosionPrefab != null)
        {
            Instantiate(explosionPrefab, targetPos.transform.position, Quaternion.identity);
        }

        currStars = PlayerMetaData.GetStars();
    }
}
