using UnityEngine;

public class BGHAdder : MonoBehaviour 
{
	public GameObject[] goList;

	// Use this for initialization
	void Start () 
	{
		// Registers this object's list with BossGiantHead when the scene starts.
		BossGiantHead.AddNewList(this);
	}
}
