/*
 * Waits until the BreathController reports the chosen state, then switches on the listed
 * GameObjects, which can be hidden at Start.
 */
using UnityEngine;

public class ActivateOnState : MonoBehaviour
{
	public BreathController bc;
	public GameObject[] GOs;
	public BreathController.GameStates state;
	public bool disableGOsOnStart;

	private void Start()
	{
		if (bc == null)
			bc = BreathController.breathController;

		if (disableGOsOnStart && GOs != null)
		{
			foreach (GameObject g in GOs)
				g.SetActive(false);
		}
	}

	private void Update()
	{
		if (bc == null)
		{
			enabled = false;
			return;
		}

		if (bc.State() == state)
		{
			if (GOs != null)
			{
				foreach (GameObject g in GOs)
					g.SetActive(true);
			}
			
			// Disabling stops Update, so the objects are switched on only once.
			enabled = false;
			
			return;
		}
	}
}
