using UnityEngine;


public class LocalyticsIntegration : MonoBehaviour
{
    public const string appKey = "YOUR_LOCALYTICS_APP_KEY";

    public static bool hasInit = false;

    public void SendScreen(string val)
    {
        LocalyticsAnalytics.Instance().TagScreen(val);
        LocalyticsAnalytics.Instance().Upload();
    }

    public void SendEvent(string eventName, string[] key, string[] val)
    {
        // A null key array sends nothing. A null or shorter val array pads the missing values with
        // empty strings, giving "key:".
        if (key == null)
        {
            return;
        }
        if (val == null)
        {
            val = new string[0];
        }

        string[] keyval = new string[key.Length];
        if (key != null && val != null)
        {
            for (int i = 0; i < key.Length; i++)
            {
                keyval[i] = key[i] + ":" + (i < val.Length ? val[i] : string.Empty);
            }
        }

        LocalyticsAnalytics.Instance().TagEvent(eventName, keyval);
        LocalyticsAnalytics.Instance().Upload();
    }

    public void SendEvent(string eventName, string[] attributes)
    {
        if (attributes == null)
        {
            return;
        }

        LocalyticsAnalytics.Instance().TagEvent(eventName, attributes);
        LocalyticsAnalytics.Instance().Upload();
    }

    void Awake()
    {
        // Static flag so Localytics Init runs only once, even if several instances wake up.
        if (!hasInit)
        {
            LocalyticsAnalytics.Instance().Init(appKey);
            hasInit = true;
        }
    }

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}


}
