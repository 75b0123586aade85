using UnityEngine;


public class PrefabSpawner: MonoBehaviour
{
	public bool randomPrefab = true;

	
	//rotation for each spawn between min(-0.0001) and max(0.0001), default is 0 so must change in inspector
	public GameObject[] prefabs;

	//if there are more than one spawn areas, you gotta figure out how often each can spawn
	public BoxCollider2D[] spawnAreas;
	//if you want to spawn more than one object, you can specify the weight each one has
	public float[] spawnNumWeightPool;

	//min rotation for each spawn
	public float rotRangeMin;
	//max rotation for each spawn
	public float rotRangeMax;

	public bool useSpreadCounter;

	public int nextSpawn;


	protected float totalSpawnNumChance;
	protected int spreadCounter;
	protected float[] spawnChances;

	protected int staggeredSpawnNum;
	protected float staggeredSpawnTimer;
	protected float staggeredSpawnInterval;

	public bool useObjPooling;

	protected GlobalSettings.DelegateVoid updateDelegate;

	//you have a random chance to spawn a number of different objects (ie 2+) -- index, the index is the number of objs to spawn, the chance is the bounds
	public virtual GameObject[] SpawnObstacles(int spawnNum = -1)
	{
		if(prefabs == null ||  prefabs.Length == 0){return null;}

		//determine spawn num for each spawn area
		if(spawnNum == -1){
			// Walks the running weight total; spawnNum becomes the index whose band contains the roll.
			// E.g. weights {1,2} with a roll of 1.5 give spawnNum 1. With no weights, spawnNum stays -1 and
			// the array allocation below fails.
			float currRand = UnityEngine.Random.Range(0,totalSpawnNumChance);
			float currChanceVal = 0;

			for(int j = 0; j < spawnNumWeightPool.Length && currRand >= currChanceVal; currChanceVal += spawnNumWeightPool[j],j++){
				spawnNum = j;
			}
		}

		GameObject[] ret = new GameObject[spawnNum];

		GameObject go;
		Collider2D c;
		Quaternion rot;
		Vector3 pos;
		GameObject spawn;
		int currSpawn;

		if(randomPrefab){
			currSpawn = UnityEngine.Random.Range(0, prefabs.Length );
		
		}else{
			currSpawn = nextSpawn++;
			if(nextSpawn >= prefabs.Length){
				nextSpawn = 0;
			}
		}
		//spawn atleast 1 + an extra num
		while (spawnNum-- > 0) {
			// For prefab index 2 or higher, only one object is spawned whatever spawnNum was.
			if(currSpawn >= 2){ spawnNum = 0;}

			go = prefabs[currSpawn];
					
			c = go.GetComponent<Collider2D>();
			if(c != null){
				// The bounds of the unspawned prefab only give an early estimate; the position is
				// recomputed from the spawned instance's bounds below.
				pos = GetSpawnPos (c.bounds.size);
			}else{
				pos = GetSpawnPos (Vector3.zero);
			}		

			rot = Quaternion.Euler(new Vector3(0,0,UnityEngine.Random.Range(rotRangeMin,rotRangeMax)));

			if(!useObjPooling){
				spawn = GameObject.Instantiate(go, pos, rot) as GameObject;
			}else{
				spawn = ObjectPooling.S_GetObjFromPool(go);
				spawn.transform.position = pos;
				spawn.transform.rotation = rot;
			}
			
			//recalculate with true bounds			
			c = spawn.GetComponent<Collider2D>();
			if(c != null){
				spawn.transform.position = GetSpawnPos (c.bounds.size);
			}

			// ret is filled from the end downward, because spawnNum was already decremented.
			ret[spawnNum] = spawn;
		}

		return ret;
	}

	public void DoStaggeredSpawn(int spawnNum, float time){

		staggeredSpawnNum = spawnNum;
		// Spreads spawnNum single spawns over time seconds. A spawnNum of 0 gives an interval that
		// is infinite or NaN, but the update then stops at once.
		staggeredSpawnInterval = time/spawnNum;
		staggeredSpawnTimer = 0;//want the first one to come right away
		updateDelegate = UpdateStaggeredSpawning;
	}

	public void StopStaggeredSpawn()
	{
		staggeredSpawnNum = 0;
	}

	virtual protected Vector3 GetSpawnPos(Vector3 size)
	{
		if(spawnAreas == null){ return this.transform.position;}

		Vector3 spawnForThisProp = this.transform.position;
		BoxCollider2D realSpawnArea = spawnAreas[0];
		
		if(!useSpreadCounter){
			
			float randForSpawnArea = UnityEngine.Random.Range(0f,1);
			// spawnChances holds cumulative area fractions ending at 1, so larger areas are picked
			// more often. E.g. areas 1 and 3 give {0.25, 1}.
			for (int i = 0 ; i < spawnChances.Length; i++) 
			{
				if(randForSpawnArea < spawnChances[i]){

					realSpawnArea = spawnAreas[i];
					break;
				}
			}
		}else{
			realSpawnArea = spawnAreas[spreadCounter];
			spreadCounter++;
			if(spreadCounter >= spawnAreas.Length){
				spreadCounter = 0;
			}
		}
		
		//find possible spawn points
		Bounds b = realSpawnArea.bounds;
		//q: be able to spawn whole object - will not be stuck halfway outside, 
		spawnForThisProp.x = UnityEngine.Random.Range(b.min.x + size.x*0.5f,b.max.x - size.x*0.5f);
		spawnForThisProp.y = UnityEngine.Random.Range(b.min.y + size.y*0.5f,b.max.y - size.y*0.5f);
		
		return spawnForThisProp;
	}

	// Use this for initialization
	virtual protected void Awake () 
	{
		if(spawnAreas == null || spawnAreas.Length == 0)
		{
			spawnAreas = this.GetComponentsInChildren<BoxCollider2D>();
		}

		//set the chances for the spawn areas
		spawnChances = new float[spawnAreas.Length];

		float totalArea = 0;

		for (int i = 0 ; i < spawnChances.Length; i++) 
		{
			spawnChances[i] = spawnAreas[i].size.x * spawnAreas[i].size.y;
			totalArea += spawnChances[i];
			
			// Spawn areas only define regions, so their colliders are disabled to avoid
			// collisions.
			spawnAreas[i].enabled = false;
		}
		
		//currently relative chance that will light on this spot
		float offset = 0;
		for (int i = 0 ; i < spawnChances.Length; i++) 
		{
			//convert to 0 -> 1 num, assuming that larger rocks here will be more likely fo spawn. add offsets for a running total from 0 to 1
			spawnChances[i] = offset + spawnChances[i]/totalArea;
			offset = spawnChances[i];
		}



		totalSpawnNumChance = 0;
		if(spawnNumWeightPool!=null && spawnNumWeightPool.Length != 0){
			foreach(float f in spawnNumWeightPool)
			{
				totalSpawnNumChance += f;
			}
		}

	}

	// Update is called once per frame
	void Update () 
	{
		if(updateDelegate != null)
		{
			updateDelegate();
		}
	}

	protected void UpdateStaggeredSpawning()
	{
		if(staggeredSpawnNum == 0){
			updateDelegate = null;
			return;
		}

		staggeredSpawnTimer -= Time.deltaTime;

		if(staggeredSpawnTimer > 0){ return; }

		// Adding the interval rather than resetting keeps long-run timing steady when frames
		// overshoot.
		staggeredSpawnTimer += staggeredSpawnInterval;
		SpawnObstacles(1);
		staggeredSpawnNum--;

	}

}
