/*
 * Spawns bursts of random prefabs at random intervals until the time budget in spawnDuration runs
 * out. Each burst places its objects in the child box areas in turn, made either by Instantiate or
 * through ObjectPooling.
 */
using UnityEngine;

public class RandomPrefabSpawner : MonoBehaviour
{
	public GameObject[] prefabs;
	public float spawnRotMin = 0;
	public float spawnRotMax = 0;
	public BoxCollider2D[] spawnAreas;
	public bool useMoveTimeScale = false;
	public int spreadCounter = 0;
	
	public float spawnDuration = 2;
	public float spawnIntervalMin = 0.1f;
	public float spawnIntervalMax = 0.5f;
	public int spawnNumMin = 1;
	public int spawnNumMax = 2;
	
	public bool resetOnEnable = false;
	public bool useObjPooling = false;
	public bool spawnAsChild = true;
	protected float timer;
	protected bool hasStarted = false;
	protected float startSpawnDuration;
	
	protected bool isSpawning = true;
	void OnEnable()
	{
		// This restores the budget saved in Start, so a reset only works once Start has run.
		if(!resetOnEnable || !hasStarted)	return;
		spawnDuration = startSpawnDuration;
		timer = 0;
		isSpawning = true;
	}
	
	void Start () 
	{
		hasStarted = true;
		if(timer > 0)
			spawnDuration -= timer;
		spawnAreas = GetComponentsInChildren<BoxCollider2D>();
		spreadCounter = Random.Range(0, spawnAreas.Length);
		startSpawnDuration = spawnDuration;
	}
	
	
	void Update ()
	{
		timer -= Time.deltaTime;
		if(timer <= 0 && isSpawning)
		{
			timer = Random.Range(spawnIntervalMin, spawnIntervalMax);
			// The next interval is cut to fit the remaining budget. Example: with 0.3 left, min
			// 0.1 and a roll of 0.4, the interval is redrawn between 0.1 and 0.3. With 0.05 left,
			// spawning stops and this tick's burst is skipped too.
			if(timer > spawnDuration)
			{
				if(spawnDuration > spawnIntervalMin)
					timer = Random.Range(spawnIntervalMin, spawnDuration);
				else
					isSpawning = false;
			}
			spawnDuration -= timer;

			if(isSpawning && prefabs != null && prefabs.Length > 0)
			{
				GameObject go;
				GameObject prefab;
				Vector3 euler = Vector3.zero;
				// The integer Random.Range excludes its maximum, so the defaults 1 and 2 always
				// give one object.
				int spawnNum = Random.Range(spawnNumMin, spawnNumMax);
				while(spawnNum-- > 0)
				{
					euler.z = Random.Range(spawnRotMin, spawnRotMax);
					prefab = prefabs[Random.Range(0, prefabs.Length)];
					if(!useObjPooling)
						go = Instantiate(prefab, GetSpawnPos(), Quaternion.Euler(euler)) as GameObject;
					else
					{
						go = ObjectPooling.S_GetObjFromPool(prefab);
						go.transform.position = GetSpawnPos();
						go.transform.rotation = Quaternion.Euler(euler);
					}
					
					if(spawnAsChild)
						go.transform.parent = transform;
				}
			}
		}
	}
	
	protected Vector3 GetSpawnPos()
	{
		if(spawnAreas == null || spawnAreas.Length == 0)	return transform.position;

		BoxCollider2D spawnArea = spawnAreas[spreadCounter++];
		if(spreadCounter >= spawnAreas.Length)
			spreadCounter = 0;
		
		Vector3 pos = Vector3.zero;
		Vector2 size = spawnArea.size;
		// Points fall up to the full box size from its center on each axis, measured from the
		// area's transform position. The area's rotation and scale are ignored.
		pos.x = spawnArea.offset.x + Random.Range(-size.x, size.x);
		pos.y = spawnArea.offset.y + Random.Range(-size.y, size.y); 
		pos += spawnArea.transform.position;
		return pos;
	}
}
