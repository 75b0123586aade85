/*
 * Spawns one batch of practice coins at start, taking its batch size from a static queue shared by
 * every instance and rebuilding that queue when it runs empty. The queue has one slot per breath
 * per minute, which is the rounded BPM and at least 1, and six coins are spread over those slots.
 * After spawning, each coin gets a random activation time and the spawn areas are disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class PracticeCoinSpawner : PrefabSpawner {

	public const int coinsPerMin = 6;

	protected int chosenNum;
	public static List<int> spawnNumQueue;

	public PracticeCoinSpawner(){}	

	protected static void RedoSpawnNumQueue(){
		
		if(spawnNumQueue == null){
			spawnNumQueue = new List<int>();
		}else{
			spawnNumQueue.Clear();
		}

		float bpm = BreathingCalculator.GetBPM(BreathingCalculator.cycleFactorDef);
		int numBreaths = Mathf.RoundToInt(bpm);
		if(numBreaths <= 0){
			numBreaths = 1;}
		
		int coinCount = PracticeCoinSpawner.coinsPerMin;
		

		List<int> usedNumList = new List<int>();
		List<int> unusedNumList = new List<int>();

		//create unused list
		for (int i = 0; i < numBreaths; i++)
		{
			unusedNumList.Add(i);
			spawnNumQueue.Add(0);
		}
		int randIndex = 0;
		//loop to generate coin num, at end of each loop add loop index to used list
		while(coinCount > 0){
			
			coinCount--;

			// Once every slot has received a coin, all slots become eligible again, so slot counts
			// differ by at most one. Example: 4 breaths and 6 coins give every slot one coin, then
			// two random slots a second, such as {2,1,2,1}.
			if(unusedNumList.Count == 0){
				unusedNumList.AddRange(usedNumList.ToArray());
				usedNumList.Clear();
			}
			//grab num from unused list, take out of unused list
			randIndex = Random.Range(0,unusedNumList.Count);
			
			spawnNumQueue[unusedNumList[randIndex]]++;
			usedNumList.Add(unusedNumList[randIndex]);

			unusedNumList.RemoveAt(randIndex);
			
		}
		
	}

	// Use this for initialization
	void Start () {
		DoSpawnCoin();
	}

	protected void DoSpawnCoin(){

		if(spawnNumQueue == null || spawnNumQueue.Count == 0){
			RedoSpawnNumQueue();
		}

		// Each spawner consumes the front slot, so successive spawners use successive slots; a
		// slot holding 0 spawns no coins.
		int chosenNum = spawnNumQueue[0];
		this.chosenNum = chosenNum;
		spawnNumQueue.RemoveAt(0);

		GameObject[] coins = SpawnObstacles(chosenNum);
		foreach(GameObject go in coins)
		{
			TemplatePrefabReplacer tpr = go.GetComponent< TemplatePrefabReplacer>();
			go.transform.parent = this.transform;
			// Every coin prefab needs a TemplatePrefabReplacer, since tpr is used without a null
			// check.
			tpr.activateOnTime = Random.Range(0.5f,0.7f);
			
		}

		for (int i = 0; i < spawnAreas.Length; i++)
		{
			spawnAreas[i].enabled = false;
		}
	}

	override protected Vector3 GetSpawnPos(Vector3 size)
	{		
		// Only the first spawn area is used, with its offset and size scaled by this object's
		// lossyScale.
		Vector3 pos = spawnAreas[0].offset;
		Vector2 areaSize = spawnAreas[0].size;
		pos.x *= transform.lossyScale.x;
		pos.y *= transform.lossyScale.y;
		pos += spawnAreas[0].transform.position;
		areaSize.x *= transform.lossyScale.x;
		areaSize.y *= transform.lossyScale.y;
		

		Vector3 returnPos = spawnAreas[0].transform.position;
		// The random range runs from half the coin width to the area width minus half the coin
		// width, keeping the whole coin inside the area.
		returnPos.x = pos.x - 0.5f*areaSize.x +  Random.Range(size.x*0.5f,areaSize.x-size.x*0.5f);
		returnPos.y = pos.y - 0.5f*areaSize.y + Random.Range(size.y*0.5f,areaSize.y-size.y*0.5f);
		return returnPos;
	}
}
