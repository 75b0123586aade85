/*
 * Builds the calibration scene from code. A touch controller carrying TouchScript's press, pan,
 * release and flick gestures comes first, then the breath indicator and the CalibrateController
 * with its art. The instructions, the tutorial and the popups are then wired to the same art
 * objects the calibration controller holds. The confirm UI comes last, and the panels that start
 * hidden are switched off only once every reference is in place.
 */
using TouchScript.Gestures;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// The classic calibration. Its enter animation is not played: its events (CalibrateController.AnimEventOnEnterFadeOut,
	/// AnimEventDoneEnter) are the host's to call, as the animation would.
	/// </summary>
	static void Calibrate() {
		GameObject touch = Add<PlayerTouchController>("TouchController").gameObject;
		touch.AddComponent<PressGesture>(); touch.AddComponent<PanGesture>(); touch.AddComponent<ReleaseGesture>(); touch.AddComponent<FlickGesture>();

		PlayerController indicator = Indicator(-1.5f);

		CalibrateController cc = new GameObject("Calibrate", typeof(Animator)).AddComponent<CalibrateController>();
		cc.tutorialBIPos = new Vector3(0, -4f, 0);
		// The glow is parented to the indicator. The tutorial's playerBI reuses this same object
		// rather than building its own.
		cc.playerBI = Art<FadeMeInOut>("BIGlow", indicator.transform);
		cc.throbber = Add<RotaterController>("Throbber", cc.transform);
		Art<FadeMeInOut>("ThrobberRing", cc.throbber.transform);
		cc.endFadeouts = new GameObject("EndFadeouts");
		cc.pips = new VariableFrameAnim[3];
		// Pip1 to Pip3 sit under endFadeouts, so they are grouped apart from the rest of the
		// calibration art.
		for (int i = 0; i < 3; i++) cc.pips[i] = Art<VariableFrameAnim>("Pip" + (i + 1), cc.endFadeouts.transform);
		FillArt(cc, cc.transform);
		// This reads cc.lungs, so it has to come after FillArt(cc) above.
		Art<FadeMeInOut>("LungsInner", cc.lungs.transform);

		InstructionsController ic = new GameObject("Instructions", typeof(Animator)).AddComponent<InstructionsController>();
		// The instructions and the tutorial share the calibration controller's lungs, ribs,
		// windpipes and breaths, so changes to that art show in all three.
		ic.lungs = cc.lungs; ic.ribs = cc.ribs.gameObject; ic.cc = cc;
		ic.inhaleBreath = cc.inhaleBreath.GetComponent<Animator>(); ic.exhaleBreath = cc.exhaleBreath.GetComponent<Animator>();
		ic.windPipe = cc.windpipe.GetComponent<Animator>(); ic.windpipeEx = cc.windpipeEx.GetComponent<Animator>();
		ic.UI = new GameObject("InstructionsUI");

		TutorialBController tut = new GameObject("Tutorial").AddComponent<TutorialBController>();
		tut.playerBI = cc.playerBI; tut.lungs = cc.lungs; tut.bodyPattern = cc.bodyPattern; tut.ribs = cc.ribs;
		tut.windpipe = cc.windpipe; tut.windpipeEx = cc.windpipeEx; tut.inhaleBreath = cc.inhaleBreath; tut.exhaleBreath = cc.exhaleBreath;
		FillArt(tut, tut.transform);
		Fill(tut);

		// The popups that greet each attempt while it waits for the press.
		CalibratePopupsController popups = new GameObject("Popups").AddComponent<CalibratePopupsController>();
		popups.popups = new CalibratePopupsController.Popups[3];
		for (int i = 0; i < 3; i++)
			popups.popups[i] = new CalibratePopupsController.Popups { state = BreathController.GameStates.START, calibrateNum = i + 1, popup = new[] { Art<FadeMeInOut>("PopupBreath" + (i + 1), popups.transform) } };

		CalibrateConfirmUI confirm = new GameObject("ConfirmUI").AddComponent<CalibrateConfirmUI>();
		confirm.transform.position = new Vector3(0, 0.587f, 0);
		FillArt(confirm, confirm.transform);
		confirm.btnOK.transform.localPosition = new Vector3(-1.5f, -1.5f, 0);
		confirm.btnRecalibrate.transform.localPosition = new Vector3(1.5f, -1.5f, 0);

		Fill(cc); Fill(ic); Fill(popups);
		// Deactivating last leaves every reference wired while the objects are still active.
		tut.tutorialUI.SetActive(false); ic.UI.SetActive(false); confirm.gameObject.SetActive(false);
	}
}
