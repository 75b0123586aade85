using UnityEngine;

public class BSTAdder : MonoBehaviour 
{
	public BossSpawnTimings.SpitTimings[] goList;
	
	// Use this for initialization
	void Start () 
	{
		// Registers these spit timings with BossSpawnTimings when the scene starts.
		BossSpawnTimings.AddNewList(this);
	}
}
