/*
 * Raises or lowers the breathing rate by 0.5 breaths per minute and shows the new rate, formatted
 * to one decimal place, in the dialog bubble.
 */
using UnityEngine;

public class SetBpmController : MonoBehaviour
{
    public DialogBubbleController dbc;

    public string theText = "You're breathing at\n{0:N1}\nbreaths per minute.";

    public void OnFaster()
    {
        BreathingCalculator.SetBPM(BreathingCalculator.GetBPM() + 0.5f);
        // The text is formatted after the set call, so it shows the value actually stored.
        dbc.ShowText(string.Format(theText, BreathingCalculator.GetBPM()));
    }

    public void OnSlower()
    {
        BreathingCalculator.SetBPM(BreathingCalculator.GetBPM() - 0.5f);
        dbc.ShowText(string.Format(theText, BreathingCalculator.GetBPM()));
    }

    // Use this for initialization
    void Start()
    {
        dbc.ShowText(string.Format(theText, BreathingCalculator.GetBPM()));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
