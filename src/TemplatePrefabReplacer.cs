using UnityEngine;

/// <summary>
/// Spawns a pooled prefab as a child, at Start when activateOnTime &lt;= 0, otherwise once the
/// static currBreathFrac reaches activateOnTime.
/// </summary>
public class TemplatePrefabReplacer : MonoBehaviour {
	
	public GameObject prefab;
	public GameObject disableThis;
	public float activateOnTime = 0;
	
	protected GameObject child;
	protected GameObject theGO;
	
	public static float currBreathFrac = 0;
	
	public GameObject GetChild () {
		return child;	
	}
	
	protected virtual void Init () {
		
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake () {
		if (disableThis != null) {
			disableThis.SetActive(false);	
		}
	}
	
	// Start is called just before any of the Update methods is called the first time.
	void Start () {
		if (activateOnTime <= 0) {
			SpawnGO();
			
			// Init runs here for an activateOnTime of 0; SpawnGO runs it for any other value.
			if (activateOnTime == 0) {
				Init();
			}
		}
	}
	
	// Update is called every frame, if the MonoBehaviour is enabled.
	void Update () {
		
		UpdateAppearTimer();
		
	}
	
	protected virtual void SpawnGO () {
		
		GameObject go = ObjectPooling.S_GetObjFromPool(prefab);
		go.transform.position = transform.position;
		go.transform.parent = transform;
		go.transform.rotation = prefab.transform.rotation;
		go.transform.localScale = prefab.transform.localScale;
		
		theGO = go;
		
		SimplePickup sp = go.GetComponent<SimplePickup>();
		if (sp != null) {
			sp.objPooling = true;	
		}
		
		child = theGO;
		
		//if spawning after animation is complete
		if (activateOnTime != 0) {
			Init();	
		}
		
	}
	
	protected void UpdateAppearTimer () {
		
		if (activateOnTime <= 0) {
			return;	
		}
		
		if (activateOnTime > currBreathFrac) {
			return;	
		}
		
		// -1 makes the check above return on later frames, so the spawn happens once.
		activateOnTime = -1; //ensure we don't do this again
		
		SpawnGO();
		
	}
	
}
