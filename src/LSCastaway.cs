using UnityEngine;

public class LSCastaway : MonoBehaviour {

	public string castawayName = "Fry";

	protected static string castawayPreStr = "casta_";
	
	// Use this for initialization
	void Start () {
		if(PickupFry.hasPickedUp)
		{
			// Picking up records this castaway for good; the object then stays only if it has been
			// recorded.
			PlayerPrefs.SetInt(castawayPreStr + castawayName, 1);
		}
		if(PlayerPrefs.GetInt(castawayPreStr + castawayName, 0) == 0)
		{
			Destroy(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
