using UnityEngine;

public class FeedbackMenu : MonoBehaviour {

	// script for handling share and surveys around central vertical axis in feedback form

	// part of that
	public SharingController sharing;

	// other part of that
	public SurveyStuffAndMailchimp surveyForm;

	// so its only one click at a time
	public static bool wait = false;

	// Call button to share
	public void OnRecommend()
	{
		if(!IsCentered())
		{
			return;
		}
		if(sharing != null)
		{
			sharing.OnTryShare();
		}
	}

	// Call to fill out feedback form
	public void OnFeedback()
	{
		if(!IsCentered())
		{
			return;
		}
		if(wait)
		{
			return;
		}
		surveyForm.YesStartDoFeedback();
		wait = true;
	}
	
	// Call to fill out mailing list form
	public void OnMailingList()
	{
		if(!IsCentered())
		{
			return;
		}
		if(wait)
		{
			return;
		}
		MailingListForm.S_ShowForm();
		wait = true;
	}
	
	// checks for position to that also
	protected bool IsCentered()
	{
		// Exact comparison, so buttons work only when the menu sits exactly at x = 0, not while it
		// is sliding.
		return transform.position.x == 0f;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
