/*
 * Handles the end-screen buttons: replaying loads a scene, visiting opens the configured page, and
 * completing the tap dialog on this object disables the Tap button.
 */
using UnityEngine;

public class EndScreenController : MonoBehaviour 
{
	public string flowyUrl = "http://www.game-site.example/";

	void Awake () 
	{
		TapTapDialogController ttdc = GetComponent<TapTapDialogController>();
		if (ttdc != null)
		{
			ttdc.AddOnCompleteDelegate(OnStartTap);
		}
	}
	
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void BtnPlayAgain()
	{
		SceneLoader.LoadScene("SailRepair", true);
	}

	public void BtnVisit()
	{
		Application.OpenURL(flowyUrl);
	}

	public void OnStartTap()
	{
		UIController.SetButtonInteractable("Tap", false, false);
	}
	
}
