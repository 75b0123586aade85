/*
 * Drives one survey question made of toggles and an optional free-text field. Submit joins the
 * chosen toggle answers, sends them and any typed text to whichever parent is assigned, then
 * advances the page and locks the inputs. Reset reopens the inputs for another pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyEntry : MonoBehaviour 
{
	[System.Serializable]
	public class SurveyAnswers
	{
		public Toggle toggle;
		public string answer;
	}
	
	public SurveyStuffAndMailchimp parent;
	public GAD7Questionairre parentGAD7;
	public string question;
	public SurveyAnswers[] answers;
	public InputField otherAnswer;
	
	public void Reset()
	{
		if(answers != null)
		{
			foreach(SurveyAnswers ans in answers)
			{
				ans.toggle.isOn = false;
				ans.toggle.interactable = true;
			}
		}
		if(otherAnswer != null)
		{
			otherAnswer.text = string.Empty;
			otherAnswer.interactable = true;
			otherAnswer.gameObject.SetActive(true);
		}
	}
	
	public void Submit()
	{
		bool submitted = false;
		
		string ansText = string.Empty;
		if(answers != null)
		{
			// counter places the separator only between chosen answers, so picking A and C gives
			// "A|C".
			int counter = 0;
			foreach(SurveyAnswers ans in answers)
			{
				if(ans.toggle.isOn)
				{
					if(counter != 0)
					{
						ansText += "|";
					}
					ansText += ans.answer;
					counter++;
				}
			}
		}
		// Toggle answers and typed text are sent as two separate SubmitAnswer calls under the same
		// question.
		if(ansText != string.Empty)
		{
			if(parentGAD7 != null)
				parentGAD7.SubmitAnswer(question, ansText);
			if(parent != null)
				parent.SubmitAnswer(question, ansText);
			submitted = true;
		}
		
		if(otherAnswer != null)
		{
			if(otherAnswer.text != string.Empty)
			{
				if(parentGAD7 != null) 
					parentGAD7.SubmitAnswer(question, otherAnswer.text);
				if(parent != null)
					parent.SubmitAnswer(question, otherAnswer.text);
				submitted = true;
			}
			// The text field is hidden after any submit attempt that reaches this point, even when
			// it was left empty.
			otherAnswer.gameObject.SetActive(false);
		}
		
		// A page with no toggles advances even with empty text; with toggles but no choice and no
		// text, the page stays put.
		if(!submitted)
		{
			if(answers == null || answers.Length == 0)
				submitted = true;//there were no inputs!
		}
		
		// Locking the toggles keeps the sent answers from changing until Reset runs.
		if(submitted)
		{
			if(parentGAD7 != null)
				parentGAD7.NextPage();
			if(parent != null)
				parent.NextPage();

			if(answers != null)
			{
				foreach(SurveyAnswers ans in answers)
				{
					ans.toggle.interactable = false;
				}
			}
			if(otherAnswer != null)
				otherAnswer.gameObject.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
