using UnityEngine;

/// <summary>
/// Empty component with no behaviour of its own; attaching it changes nothing at runtime.
/// </summary>
public class ShowSessionData : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
