/*
 * Places a random number of randomly chosen obstacle prefabs inside box areas, each with a random
 * z rotation. Start turns each area's size into a cumulative pick chance and sums the count
 * weights, so SpawnObstacles depends on Start having run. Each spawned object may have its
 * movement mirrored on x, and is then pushed sideways out of the avoidThis collider.
 */
using UnityEngine;

public class ObstacleSpawner : MonoBehaviour
{
	public GameObject[] prefabs;
	public BoxCollider2D[] spawnAreas;
	public float[] blockSpawnNumWeightPool;
	protected float totalSpawnNumChance;
	
	public float rotRangeMin;
	public float rotRangeMax;
	protected int spreadCounter;
	public bool useSpreadCounter;
	public Collider2D avoidThis;
	
	public bool doCheckFlipMovingObstacle = false;
	
	/// <summary>
	/// Passing -1 draws the count from blockSpawnNumWeightPool. Any other value spawns that many
	/// directly, and zero or less spawns none.
	/// </summary>
	public void SpawnObstacles(int spawnNum = -1)
	{
		if(prefabs == null || prefabs.Length == 0)
			return;
		
		if(spawnNum == -1)
		{
			// This is a weighted pick of the obstacle count. Example: with weights {1,2,1} the
			// total is 4, and a roll of 2.5 passes 1 then 3, giving spawnNum = 1. A roll of 0 leaves
			// spawnNum at -1, so nothing spawns.
			float chance = Random.Range(0, totalSpawnNumChance);
			float total = 0;
			for(int i = 0; i < blockSpawnNumWeightPool.Length && chance > total; total += blockSpawnNumWeightPool[i], i++)
				spawnNum = i;
		}
		
		while(spawnNum-- > 0)
		{
			GameObject prefab = prefabs[Random.Range(0, prefabs.Length)];
			Collider2D prefabCol = prefab.GetComponent<Collider2D>();
			
			Quaternion rot = new Quaternion();
			// The prefab's collider size is used so the object fits inside the chosen area; the
			// prefab needs a Collider2D for this.
			Vector3 spawnPos = GetSpawnPos(prefabCol.bounds.size);
			rot = Quaternion.Euler(new Vector3(0, 0, Random.Range(rotRangeMin, rotRangeMax)));
			GameObject go = Instantiate(prefab, spawnPos, rot) as GameObject;
			if(doCheckFlipMovingObstacle)
				CheckFlipMovingObstacle(go);
			AdjustGOSpawnPos(go);
		}
	}
	
	protected void AdjustGOSpawnPos(GameObject go)
	{
		if(avoidThis == null)	return;
		float totalDif = 0;
		float dif = 0;
		Collider2D[] cols = go.GetComponents<Collider2D>();
		Bounds objBounds, avoidBounds = avoidThis.bounds;
		
		foreach(Collider2D col in cols)
		{
			objBounds = col.bounds;
			if(!objBounds.Intersects(avoidBounds))
				continue;
			// The side of avoidThis that the object's center lies on sets the push direction.
			// Example: avoid max.x 2 and collider min.x 1.5 give dif 0.5, a shift to the right.
			// The largest shift over all colliders is applied once.
			if(go.transform.position.x > avoidThis.transform.position.x)
			{
				dif = avoidBounds.max.x - objBounds.min.x;
			}
			else
			{
				dif = avoidBounds.min.x - objBounds.max.x;
			}
			if(Mathf.Abs(dif) > Mathf.Abs(totalDif))
				totalDif = dif;
		}
		go.transform.Translate(Vector3.right * totalDif, Space.World);
	}
	
	protected Vector3 GetSpawnPos(Vector3 size)
	{
		if(spawnAreas == null)	return transform.position;
		Vector3 pos = transform.position;
		BoxCollider2D spawnArea = spawnAreas[0];
		if(!useSpreadCounter)
		{
			float chance = Random.Range(0, 1f);
			// spawnChances holds cumulative fractions, so the first one above the roll wins.
			// Example: areas weighing 3 and 1 give 0.75 and 1.0, and a roll of 0.8 picks the
			// second.
			for(int i = 0; i < spawnChances.Length; i++)
				if(chance < spawnChances[i])
				{
					spawnArea = spawnAreas[i];
					break;
				}
		}
		else
		{
			// The spread counter instead cycles through the areas in order, wrapping to zero.
			spawnArea = spawnAreas[spreadCounter];
			spreadCounter++;
			if(spreadCounter >= spawnAreas.Length)
				spreadCounter = 0;
		}
		Bounds bounds = spawnArea.bounds;
		// Insetting by half the object's size keeps it inside the area's world bounds.
		pos.x = Random.Range(bounds.min.x + size.x * 0.5f, bounds.max.x - size.x * 0.5f);
		pos.y = Random.Range(bounds.min.y + size.y * 0.5f, bounds.max.y - size.y * 0.5f);
		return pos;
	}
		
	protected float[] spawnChances;
		
	void Start () 
	{
		if(spawnAreas == null || spawnAreas.Length == 0)
			spawnAreas = GetComponentsInChildren<BoxCollider2D>();
		
		spawnChances = new float[spawnAreas.Length];
		float totalChance = 0;
		for(int i = 0; i < spawnChances.Length; i++)
		{
			spawnChances[i] = spawnAreas[i].size.x * spawnAreas[i].size.y;
			totalChance += spawnChances[i];
		}
		
		float cChance = 0;
		for(int i = 0; i < spawnChances.Length; i++)
		{
			spawnChances[i] = cChance + spawnChances[i] / totalChance;
			cChance = spawnChances[i];
		}
		
		totalSpawnNumChance = 0;
		if(blockSpawnNumWeightPool != null && blockSpawnNumWeightPool.Length != 0)
		{
			foreach(float f in blockSpawnNumWeightPool)
				totalSpawnNumChance += f;
		}
	}
	
	protected void CheckFlipMovingObstacle(GameObject go)
	{
		MovingObstacle comp = go.GetComponentInChildren<MovingObstacle>();
		if(comp == null)	return;
		// An object right of x = 0 that already moves left, or left of it moving right, is left
		// alone. Any other object has its direction and box offset mirrored on x.
		if(go.transform.position.x > 0 && comp.direction.x < 0)
			return;
		else if(go.transform.position.x < 0 && comp.direction.x > 0)
			return;
		
		BoxCollider2D checkCol = go.GetComponent<BoxCollider2D>();
		if(checkCol != null)
		{
			Vector2 offset = checkCol.offset;
			offset.x *= -1;
			checkCol.offset = offset;
		}
		
		Vector3 dir = comp.direction;
		dir.x *= -1;
		comp.direction = dir;
	}
	
	void Update () 
	{
	
	}
}
