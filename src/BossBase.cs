using UnityEngine;

/// <summary>
/// Empty MonoBehaviour with no fields or logic.
/// </summary>
public class BossBase : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
