using UnityEngine;

public class BoardData : MonoBehaviour {
	/// <summary>
	/// Kinds of content a board can carry; NONE comes first so it is the default value.
	/// </summary>
	public enum CATEGORY{
		NONE,
		COIN,
		OBS,
		WHALE,
		LOG,
		PUFF,
		GATE
	}

	/// <summary>
	/// Defaults to a single COIN entry when not set in the inspector.
	/// </summary>
	public CATEGORY[] tags = new CATEGORY[]{CATEGORY.COIN};
	public int targetScore = 5000;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
