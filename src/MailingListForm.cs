/*
 * Shows a mailing-list sign-up form and subscribes the entered email through MailChimpCore,
 * recording the outcome in PlayerPrefs so the player is not asked again. Hiding fades the canvas
 * children, then after a delay moves the form off screen and deactivates it; reallyClose keeps the
 * object active while a subscribe reply is still pending. An email saved by a failed attempt is
 * sent again by HasRegistered when the mlf instance exists. Awake registers the instance and hides
 * it.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using UnityEngine.UI;

public class MailingListForm : MonoBehaviour
{
    public MailChimpCore mailChimpCore;
	public InputField emailAddress;

	public GameObject canvas;//the closed quadly things

    public static MailingListForm mlf = null;
	/// <summary>
	/// A cache: once true, HasRegistered skips reading PlayerPrefs.
	/// </summary>
	protected static bool hasRegistered = false;
	protected GlobalSettings.DelegateVoid updateDelegate = null;

    protected string testMessage;
    protected bool doneTesting = false;
    protected bool connectionStatus= false;

	protected float disableTimer = 1f;
	/// <summary>
	/// False while a subscribe request is pending, so UpdateDisableMe keeps the object active and
	/// keeps running.
	/// </summary>
	protected bool reallyClose = true;

	public static bool HasRegistered()
	{
		if (!hasRegistered)
		{
			hasRegistered = PlayerPrefs.GetInt("mailingListRegistered", 0) != 0;
			// Either flag counts as registered.
			hasRegistered = hasRegistered || PlayerPrefs.GetInt("mailingListRegistered_goterror", 0) != 0;
			// if email save returned error
			if (PlayerPrefs.HasKey("mailingListRegisterEmail"))
			{
				string email = PlayerPrefs.GetString("mailingListRegisterEmail", string.Empty);
				if (email != string.Empty)
				{
					hasRegistered = true;
				}
				// A saved email is submitted again only when an instance exists. Because
				// hasRegistered is now true, later calls return before retrying.
				if (email != string.Empty && mlf != null)
				{
					mlf.SendMailChimp(email);
				}
			}
		}
		return hasRegistered;
	}

	public static void S_ShowForm()
	{
		if (mlf == null)
		{
			return;
		}
		mlf.ShowForm();
	}

	public static bool S_ShowingForm()
	{
		if (mlf == null)
		{
			return false;
		}
		return mlf.gameObject.activeSelf;
	}

    public void OnBtnYes()
    {
        SendMailChimp(emailAddress.text);
    }

    public void OnBtnNo()
    {
		SendAnalyticsViewOnStart.SendEvent("Feedback", "Sign up for the mailing list?", "No", true);
        hasRegistered = true;
        PlayerPrefs.SetInt("mailingListRegistered", 1);
        HideForm();
    }

	public void ShowForm()
	{
		this.gameObject.SetActive(true);
		if(canvas != null)
		{
			canvas.gameObject.SetActive(true);
			FadeMeInOut[] fades = canvas.GetComponentsInChildren<FadeMeInOut>(true);
			foreach (FadeMeInOut fade in fades)
			{
				fade.FadeIn(0.5f);
			}
		}
		//might need this
		Vector3 pos = transform.position;
		// A y of 0 brings the form back on screen; UpdateDisableMe moves it to -500.
		pos.y = 0;
		transform.position = pos;
	}

	void OnDestroy()
	{
		if(mlf == this)
		{
			mlf = null;
		}
	}
	// Use this for initialization
	void Awake()
	{
		mlf = this;
        // Starts hidden until ShowForm activates it.
        gameObject.SetActive(false);
	}
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if(updateDelegate != null)
		{
			updateDelegate();
		}

		// The exit trigger is ignored once the delayed disable has started.
		if (updateDelegate != UpdateDisableMe)
		{
			if(ExitPrompt.CheckExitTrigger())
			{
				HideForm();
			}
		}
	}

	/// <summary>
	/// Hide the form contents
	/// </summary>
	protected void HideForm()
	{
		// Keeps the object active so Update can go on running UpdateDisableMe.
		gameObject.SetActive(true);

		if (canvas != null)
		{
			FadeMeInOut[] fades = canvas.GetComponentsInChildren<FadeMeInOut>(true);
			foreach (FadeMeInOut fade in fades)
			{
				fade.FadeOut(0.5f);
			}
		}

		//disable after a moment
		disableTimer = .7f;
		updateDelegate = UpdateDisableMe;
	}

	protected void UpdateDisableMe()
	{
		disableTimer -= Time.deltaTime;
		if(disableTimer > 0)
		{
			return;
		}

		Vector3 pos = transform.position;
		pos.y = -500;
		transform.position = pos;
		FeedbackMenu.wait = false;
		// While a reply is pending, the delegate stays set and reaches this point every frame
		// until the callback sets reallyClose.
		if (!reallyClose)
		{
			return;
		}
		updateDelegate = null;
		gameObject.SetActive(false);
	}

	public void SendMailChimp(string emailAddress)
    {
		reallyClose = false;
        if (Validate(emailAddress))
        {
            StartCoroutine(Alert("Sit Tight", null));

            MailChimpCore mc = mailChimpCore;//cacher
            // The callback runs when the reply arrives; mc is captured so it reads that same
            // component.
            mc.Subscribe(string.Empty, string.Empty, emailAddress, (XmlDocument doc) =>
            {
                if (mc.isErrored)
                {
                    if (doc == null)
                    {
                        RegisterFail(emailAddress);
                    }
                    else
                    {
                        //check the reason and respond accordingly
                        XmlNodeList codeNodes = doc.GetElementsByTagName("code");
                        // With no code node, code stays 0 and takes the default branch.
                        int code = 0;
                        if (codeNodes.Count > 0)
                        {
                            code = int.Parse(codeNodes[0].InnerText);
                        }

                        switch (code)
                        {
                            //already registered

                            case 214:
                                // Code 214 is handled as a successful registration.
                                RegisterSuccess();
                                StartCoroutine(Alert("According to our records, you're already registered. Also, You Rock!", null));
                                break;

                            //invalid/unreal email
                            case 502:
                                // Code 502 stores an empty email, so HasRegistered will not retry
                                // it.
                                RegisterFail(string.Empty);
                                StartCoroutine(Alert("Invalid email address.", null));
                                break;
                            default:
                                //unknown reason save it and display something
                                RegisterFail(emailAddress);
                                StartCoroutine(Alert("There was a problem with your submission, try again later. a" + emailAddress, null));
                                break;
                        }

                    }
                }
                else
                {
                    RegisterSuccess();
                    StartCoroutine(Alert("You are awesome (and good looking.) We'll be in touch.", delegate() { }));
                }

				reallyClose = true;
                return;
            });

            // Set before any reply, with the error flag on, so the form counts as done even if the
            // app closes mid-request; the callback then overwrites both flags.
            hasRegistered = true;
            PlayerPrefs.SetInt("mailingListRegistered_goterror", 1);
			HideForm();
        }
        else
        {
            reallyClose = true;
            StartCoroutine(Alert("There seems to be a problem with some of the values you entered, did you fill out the form correctly?", null));
        }
    }

    protected bool Validate(string email)
    {
        bool valid = false;
        // Valid only if an "@" appears after the first character: "a@b" passes and "@b" fails.
        if (email != null && email.IndexOf("@") > 0)
            valid = true;

        return valid;
    }
#pragma warning disable 168
	private IEnumerator Alert(string message, GlobalSettings.DelegateVoid cb)
	{
		Debug.Log(message);
		yield return new WaitForSeconds(3f);
		if (cb != null)
		{
			cb();
		}
	}
#pragma warning restore 168
	/// <summary>
	/// Records success: sets the registered flag, clears the saved email and the error flag.
	/// </summary>
	protected static void RegisterSuccess()
	{
		PlayerPrefs.SetInt("mailingListRegistered", 1);

		SendAnalyticsViewOnStart.SendEvent("Feedback", "Sign up for the mailing list?", "Yes", true);
		if (PlayerPrefs.HasKey("mailingListRegisterEmail"))
		{
			PlayerPrefs.DeleteKey("mailingListRegisterEmail");
		}
		if (mlf != null)
		{
			hasRegistered = true;
		}
        PlayerPrefs.SetInt("mailingListRegistered", 1);
		PlayerPrefs.SetInt("mailingListRegistered_goterror", 0);
	}

	protected static void RegisterFail(string emailAddress)
	{
		
		PlayerPrefs.SetString("mailingListRegisterEmail", emailAddress);
		// A non-empty email is kept for a retry with the registered flag set; an empty one clears
		// registered and sets the error flag.
		if (emailAddress != string.Empty)
		{
            PlayerPrefs.SetInt("mailingListRegistered", 1);
            PlayerPrefs.SetInt("mailingListRegistered_goterror", 0);
        }
		else
		{
            PlayerPrefs.SetInt("mailingListRegistered", 0);
            PlayerPrefs.SetInt("mailingListRegistered_goterror", 1);
        }
		hasRegistered = true;
	}
}
