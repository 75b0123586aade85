/*
 * Builds the opening scene's objects and collects them in a dictionary keyed by field name. The
 * four opening controllers then get their public fields set from that dictionary by Wire, which
 * matches each field's name and type. New creates each object with its components and its on/off
 * state. Bubble builds a hidden speech bubble from New.
 */
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
	/// <summary>
	/// The opening: the story dialog, the tutorial breath, the calibration and the breathing-rate prompts.
	/// The opening's Animator keeps its state only; its events (EnterPart, CanTapNext ...) come from the host's call input.
	/// </summary>
	static void NewOpening() {
		UIController ui = Add<UIController>("UI");
		Add<Button>("Tap", ui.transform); Add<Button>("Skip", ui.transform);
		PlayerTouchController ptc = Add<PlayerTouchController>("TouchController");
		// Only press, pan and release gestures are added here, so this touch controller gets no
		// FlickGesture.
		ptc.gameObject.AddComponent<PressGesture>(); ptc.gameObject.AddComponent<PanGesture>(); ptc.gameObject.AddComponent<ReleaseGesture>();
		PlayerController bi = Indicator(0);
		GameObject prompts = new GameObject("DoneCalibratePrompts");
		foreach (string b in new[] { "Slower", "Faster", "Great", "Recalibrate" }) Add<Button>(b, prompts.transform);
		// The prompt buttons are created first and the root is switched off afterwards, so they
		// stay hidden until their parent is turned on.
		prompts.SetActive(false);
		DialogBubbleController bubbleCal = Bubble("DialogBubbleCalibrate");
		BPMDisplayer bpm = New<BPMDisplayer>("BPM", true, typeof(Text));
		// SetParent with false keeps the zero local position, so the BPM text sits at the
		// calibrate bubble's origin and shows or hides with it.
		bpm.doUpdate = true; bpm.transform.SetParent(bubbleCal.transform, false);
		// Each key is a controller field name, and one object can sit under several keys: the
		// touch controller fills both a "ptc" field and a "touchController" field.
		var named = new Dictionary<string, object> {
			{ "ptc", ptc }, { "touchController", ptc },
			{ "breathIndicator", bi }, { "BIflasher", bi.gameObject.AddComponent<FlashMe>() },
			{ "BIBG", New<FadeMeInOut>("BIBG", false, typeof(SpriteRenderer)) }, { "BIArrow", New<FadeMeInOut>("BIArrow", false, typeof(SpriteRenderer)) },
			{ "dialogBubble", Bubble("DialogBubble") }, { "dialogBubble2", Bubble("DialogBubble2") }, { "dialogBubbleCalibrate", bubbleCal },
			{ "promptBreatheIn", New<FloatySprite>("PromptBreatheIn", false, typeof(Animator), typeof(SpriteRenderer), typeof(FadeMeInOut)) },
			{ "promptBreatheOut", New<FloatySprite>("PromptBreatheOut", false, typeof(Animator), typeof(SpriteRenderer), typeof(FadeMeInOut)) },
			{ "promptHoldBreath", New<FadeMeInOut>("PromptHoldBreath", false, typeof(SpriteRenderer)) },
			{ "promptRelease", New<FadeMeInOut>("PromptRelease", false, typeof(SpriteRenderer)) },
			{ "stars", Array.ConvertAll(new[] { 1, 2, 3 }, i => New<FadeMeInOut>("Star" + i, true, typeof(Animator), typeof(SpriteRenderer), typeof(AnimatorTriggerer))) },
			{ "plants", Array.ConvertAll(new[] { 1, 2, 3 }, i => New<AnimatorTriggerer>("Plant" + i, true, typeof(Animator))) },
			{ "doneCalibratePrompts", prompts },
		};
		foreach (string a in new[] { "cloudGuy", "exhaleFX", "inhaleFX", "fingerIcon", "windFX", "boatSails" }) named[a] = New<AnimatorTriggerer>(a, true, typeof(Animator));
		// The alias points at the same bubble object, so a "dbc" field gets the main dialog
		// bubble.
		named["dbc"] = named["dialogBubble"];
		// The controllers are put into the dictionary before any wiring, so Wire can also hand
		// each controller references to the others.
		named["noc"] = New<NewOpeningController>("Opening", true, typeof(Animator));
		named["nts"] = New<NewTutorialSequencer>("TutorialSequencer", true);
		named["ntc"] = New<NewTutorialController>("TutorialController", true);
		named["ncc"] = New<NewCalibrateController>("CalibrateController", true);
		// Wire skips a field whose name is missing from the dictionary or whose type does not
		// match the value, and leaves that field as it was.
		foreach (string c in new[] { "noc", "nts", "ntc", "ncc" }) Wire((Component)named[c], named);
	}

	/// <summary>A new object holding the given components and a T, left on or off as the scene file leaves it.</summary>
	static T New<T>(string name, bool active, params Type[] with) where T : Component {
		GameObject go = new GameObject(name, with);
		go.SetActive(active);
		// Checking GetComponent first avoids adding a second T when T is already one of the types
		// in with.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>A speech bubble, hidden, with its text and its "tap" hint.</summary>
	static DialogBubbleController Bubble(string name) {
		DialogBubbleController b = New<DialogBubbleController>(name, false, typeof(FadeMeInOut));
		// The text object is created active but sits under the inactive bubble, so it only shows
		// once the bubble is switched on.
		b.text = New<Text>(name + "Text", true); b.text.transform.SetParent(b.transform, false);
		b.tapFMIO = New<FadeMeInOut>(name + "Tap", false, typeof(SpriteRenderer));
		return b;
	}
}
