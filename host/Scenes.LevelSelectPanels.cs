using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	static readonly string[] Gad7Questions = {
		"Feeling nervous, anxious or on edge", "Not being able to stop or control worrying", "Worrying too much about different things",
		"Trouble relaxing", "Being so restless that it is hard to sit still", "Becoming easily annoyed or irritable",
		"Feeling afraid as if something awful might happen" };

	/// <summary>The level select's panels: the GAD-7 check on the GAD-7 card, the feedback menu and survey on the feedback card, the mailing-list form and the senders.</summary>
	static void LevelSelectPanels(LevelSelectController lsc) {
		Gad7Card(lsc.levelSelectionPrefabs[lsc.GAD7Pos].transform);
		FeedbackCard(lsc.feedbackFormLevel.transform);
		MailingListForm form = new GameObject("MailingList").AddComponent<MailingListForm>();
		form.canvas = Child(form, "Canvas");
		Art<FadeMeInOut>("Panel", form.canvas.transform);
		form.emailAddress = Child(form.canvas.transform, "Email", typeof(InputField)).GetComponent<InputField>();
		Fill(form);
		Add<FeedbackFormCacher>("FeedbackFormCacher");
		Add<GAD7SendCacher>("GAD7SendCacher");
		Add<SendAnalyticsViewOnStart>("Analytics").gameObject.AddComponent<GoogleAnalyticsV3>();
	}

	/// <summary>Claude with the mood sprites (in the order the questionnaire indexes them), the speech bubble, rain and sun, the start button and the questionnaire: eight pages, seven scored.</summary>
	static void Gad7Card(Transform card) {
		GAD7Questionairre q = Child(card, "GAD7", typeof(GAD7Questionairre)).GetComponent<GAD7Questionairre>();
		q.claude = Child(card, "Claude", typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>();
		q.claudeMoods = new[] { new Sprite { name = "Good" }, new Sprite { name = "Tense" }, new Sprite { name = "Anxious" }, new Sprite { name = "Great" } };
		q.dialogBubble = Art<DialogBubbleController>("Bubble", card);
		q.dialogBubble.text = Child(q.dialogBubble, "Bubble text", typeof(Text)).GetComponent<Text>();
		q.rainFX = Child(card, "Rain"); q.rainFX.SetActive(false);
		q.sunFX = Child(card, "Sun"); q.sunFX.SetActive(false);
		q.startButtonFMIO = Child(card, "Start", typeof(SpriteRenderer), typeof(FadeMeInOut), typeof(Button)).GetComponent<FadeMeInOut>();
		FillArt(q, q.transform);
		q.surveyPages = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			SurveyEntry page = i < 7 ? Page(q, Gad7Questions[i], null, "Not at all=0", "Several days=1", "More than half the days=2", "Nearly every day=3")
				: Page(q, "How difficult have these problems made things for you?", null, "Not difficult at all=0", "Somewhat difficult=1", "Very difficult=2", "Extremely difficult=3");
			page.parentGAD7 = q;
			q.surveyPages[i] = page.gameObject;
		}
		Engine.Prefab(card.gameObject);
	}

	/// <summary>The feedback menu and the survey: seven placeholder questions with a free-text answer, then the e-mail page (page 7).</summary>
	static void FeedbackCard(Transform card) {
		SurveyStuffAndMailchimp survey = Child(card, "Survey", typeof(SurveyStuffAndMailchimp)).GetComponent<SurveyStuffAndMailchimp>();
		survey.emailAddress = Child(survey, "Email", typeof(InputField)).GetComponent<InputField>();
		survey.emailAddress.gameObject.SetActive(false);
		FillArt(survey, survey.transform);
		survey.surveyPages = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			SurveyEntry page = i < 7 ? Page(survey, "Question " + (i + 1), "Other", "Yes", "No") : Page(survey, "Email", null);
			if (i == 7) page.otherAnswer = survey.emailAddress;
			page.parent = survey;
			survey.surveyPages[i] = page.gameObject;
		}
		FeedbackMenu menu = Child(card, "Menu", typeof(FeedbackMenu)).GetComponent<FeedbackMenu>();
		menu.surveyForm = survey;
		Fill(menu);
		Engine.Prefab(card.gameObject);
	}

	/// <summary>A hidden survey page: its question, a toggle for each "label=answer" (or "label"), and a free-text field when other names one.</summary>
	static SurveyEntry Page(Component panel, string question, string other, params string[] answers) {
		SurveyEntry page = Art<SurveyEntry>(question, panel.transform);
		page.question = question;
		Child(page, "Question", typeof(Text)).GetComponent<Text>().text = question;
		page.answers = Array.ConvertAll(answers, a => new SurveyEntry.SurveyAnswers {
			toggle = Child(page, a.Split('=')[0], typeof(Toggle)).GetComponent<Toggle>(), answer = a.Substring(a.IndexOf('=') + 1) });
		if (other != null) page.otherAnswer = Child(page, other, typeof(InputField)).GetComponent<InputField>();
		page.gameObject.SetActive(false);
		return page;
	}
}
