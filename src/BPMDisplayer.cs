/*
 * Shows BreathingCalculator.GetBPM with one decimal place in a UI Text, set in Start and, when
 * doUpdate is on, refreshed only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BPMDisplayer : MonoBehaviour {

	public Text text;
	public bool doUpdate;
	protected float curr;
	
	// Use this for initialization
	void Start () {
		// Falls back to a Text on the same object when none is assigned.
		if(text == null)
		{
			text = GetComponent<Text>();
		}
		curr = BreathingCalculator.GetBPM();
		text.text = string.Format("{0:N1}", curr);
	}
	
	// Update is called once per frame
	void Update () {
		if(!doUpdate)
		{
			return;
		}
		if(BreathingCalculator.GetBPM() == curr)
		{
			return;
		}
		curr = BreathingCalculator.GetBPM();
		text.text = string.Format("{0:N1}", curr);
	}
}
