using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Feeds boards in a fixed order per difficulty: the base prefabs first, then each sub pool, with
/// boss packs and tutorial boards inserted between.
/// </summary>
public class InfiniteRunnerSpawner : PrefabSpawner
{
    /// <summary>
    /// eg. {{nemo,anglerfish,starfish,nemo},
    ///     {walrus1,walrus2,seaturtle,bluetang},
    ///     {custom1,fishnhook,shark}};
    /// </summary>
    [System.Serializable]
    public class PoolEntry
    {
        public GameObject[] pool;
        /// <summary>
        /// Boards taken from this pool before difficulty moves on to the next one.
        /// </summary>
        public int spawnNum = 4;
    }
    public PoolEntry[] subPools;

    /// <summary>
    /// eg. {tuto1,tuto2,tuto3,tuto4};
    /// </summary>
    public GameObject[] tutorialBoards;

    /// <summary>
    /// eg. {{0, {dnile, manta, dnile}}, {2, {haditsarena, shipwreck, dolconegg}}}
    /// </summary>
    [System.Serializable]
    public class BossPack
    {
        public int difficulty;
        public GameObject[] boards;
    }
    public BossPack[] bossPacks;
    protected BossPack currBossPack;
    protected int bpIdx;
    /// <summary>
    /// Boards taken from the base prefabs before the first difficulty step.
    /// </summary>
    public int firstSpawnNum = 3;
    public void SetNextPrefabSpawn(GameObject go)
    {
        nextPrefabToSpawn = go;
    }
    /// <summary>
    /// Searches base prefabs first, then sub pools; the first name match wins, and an unknown name
    /// leaves the forced board unchanged.
    /// </summary>
    public void SetNextPrefabSpawn(string pname)
    {
        foreach (GameObject go in prefabs)
        {
            if (pname == go.name)
            {
                nextPrefabToSpawn = go;
                return;
            }
        }
        foreach (PoolEntry pe in subPools)
        {
            foreach (GameObject go in pe.pool)
            {
                if (pname == go.name)
                {
                    nextPrefabToSpawn = go;
                    return;
                }
            }
        }
    }
	

    // Select Random prefab to spawn, then pos the prefab in random Vector3 pos.
    // If objPooling true, create prefab object fron pool, else Instantiate.
    // You can repeat the same procedure for the number of prefab per spawn operation.
    public override GameObject[] SpawnObstacles(int spawnNum = -1)
    {
        if (prefabs == null || prefabs.Length == 0) return null;
        // Picks a count by weight: walks the cumulative weights until they pass the random value,
        // so spawnNum ends as the index before that point.
        if (spawnNum == -1)
        {
            float rand = Random.Range(0f, totalSpawnNumChance);			
            float pick = 0; 
            for (int i = 0; i < spawnNumWeightPool.Length && rand >= pick; pick += spawnNumWeightPool[i], i++)
            {
                spawnNum = i;
            }
        }
        GameObject[] returnObjs = new GameObject[spawnNum];
        // Fills the array from the end backwards because spawnNum is decremented before each use.
        while (spawnNum-- > 0)
        {
            GameObject go = GetPrefabFromList();
            // One missing board discards the whole batch, including any objects already spawned.
            if (go == null) return null;
            Collider2D col = go.GetComponent<Collider2D>();
            Vector3 pos;
            if (col != null)
            {
                pos = GetSpawnPos(col.bounds.size);
            }
            else
            {
                pos = GetSpawnPos(Vector3.zero);
            }
			
            Quaternion rot = Quaternion.Euler(new Vector3(0f, 0f, Random.Range(rotRangeMin, rotRangeMax)));
            GameObject newObj;
            if (!useObjPooling)
            {
                newObj = (GameObject)Object.Instantiate(go, pos, rot);
            }
            else
            {
                newObj = ObjectPooling.S_GetObjFromPool(go);
                newObj.transform.position = pos;
                newObj.transform.rotation = rot;
            }
			
            // Repositions using the spawned instance's bounds, which may differ from the prefab's
            // bounds.
            col = newObj.GetComponent<Collider2D>();
            if (col != null)
            {
                newObj.transform.position = GetSpawnPos(col.bounds.size);
            }
			
            returnObjs[spawnNum] = newObj;
        }
        return returnObjs;
    }
	
    void Start()
    {
        allPools = new List<List<GameObject>>();
        // Each list is a working copy that is drained as boards are used; index 0 is the base
        // prefabs and index i is subPools[i-1].
        allPools.Add(new List<GameObject>(prefabs));
        for (int i = 0; i < subPools.Length; i++)
        {
            allPools.Add(new List<GameObject>(subPools[i].pool));
        }
        Debug.Log("Allpools" + allPools);
    }
    protected GameObject nextPrefabToSpawn;
    protected int currDifficulty;
    protected int internalCount;
    protected GameObject GetPrefabFromList()
    {
        // A forced board skips the rest and does not count toward the difficulty quota.
        if (nextPrefabToSpawn != null)
        {
            GameObject go = nextPrefabToSpawn;
            nextPrefabToSpawn = null;
            return go;
        }

        // Once the quota for the current level is used up, a boss pack for that level is chosen
        // and difficulty rises by one, up to the hardest pool. For example, with firstSpawnNum 3
        // the fourth board comes from subPools[0] or a boss pack.
        if ((currDifficulty == 0 && internalCount >= firstSpawnNum) || (currDifficulty > 0 && internalCount >= subPools[currDifficulty-1].spawnNum))
        {
            currBossPack = GetBossPack(currDifficulty);
            internalCount = 0;

            currDifficulty = Mathf.Min(currDifficulty + 1, allPools.Count - 1);
        }

        // Boss boards play in order and are not counted in internalCount.
        if (currBossPack != null)
        {
            return GetBoardFromBossPack();
        }
        
        //first 3 are fixed spawn from allPool idx0
        //idx1 from SubPools[0], idx1 can be repeated 4x.
        //idx2 from subPools[1], 4x
        //idx3 from subPools[2], 4x
        if (doingTutorialBoard && tutorialBoardIdx >= tutorialBoards.Length)
        {
            // Marks the tutorial done only after its last board was handed out, under the
            // difficulty active at that moment.
            SetDoneTutorialBoard(currDifficulty);
            doingTutorialBoard = false;
        }
        // Tutorials start only at the beginning of a level, and completion is checked only under
        // key 0.
        if (tutorialBoards != null && internalCount == 0 && tutorialBoards.Length > tutorialBoardIdx && !HasDoneTutorialBoard(0))
        {
            doingTutorialBoard = true;
            //1st Spawn is tutorial (one pool).
            GameObject go = tutorialBoards[tutorialBoardIdx];
            tutorialBoardIdx++;
            return go;
        }
        
        GameObject retGo = null;
        // Past the last pool, difficulty stays on the hardest pool.
        if (currDifficulty >= allPools.Count)
        {
            currDifficulty = allPools.Count - 1;
        }
        List<GameObject> pool = allPools[currDifficulty];
        // Refills an empty pool so boards repeat after each full pass.
        if (pool.Count == 0)
        {
            if (currDifficulty == 0)
            {
                pool.AddRange(prefabs);
            }
            else
            {
                pool.AddRange(subPools[currDifficulty - 1].pool);
            }
        }
        // Takes boards in list order, not at random.
        retGo = pool[0];
        pool.Remove(retGo);
        internalCount++;
        
        return retGo;
    }
    protected int tutorialBoardIdx;
    protected bool doingTutorialBoard;
    protected List<List<GameObject>> allPools;
    
    /// <summary>
    /// Gets the boss pack from the specific difficulty, if any.
    /// </summary>
    /// <returns>The boss pack.</returns>
    /// <param name="difficulty">Difficulty.</param>
    protected BossPack GetBossPack(int difficulty)
    {
        if (bossPacks == null) return null;
        List<BossPack> packs = new List<BossPack>();
        for (int i = 0; i < bossPacks.Length; i++)
        {
            if (bossPacks[i].difficulty == difficulty) packs.Add(bossPacks[i]);
        }
        if (packs.Count == 0) return null;
        // Restarts the board index whenever a pack is found; when several packs share a
        // difficulty, one is chosen at random.
        bpIdx = 0;
        return packs[Random.Range(0, packs.Count)];
    }

    protected GameObject GetBoardFromBossPack()
    {
        GameObject retGo = currBossPack.boards[bpIdx];
        bpIdx++;
        if (bpIdx >= currBossPack.boards.Length) currBossPack = null;
        return retGo;
    }

    protected bool HasDoneTutorialBoard(int difficulty)
    {
        // This field is never set here, so the stored flag alone decides.
        if (hasDoneTutorialBoard) return true;
        return PlayerPrefs.GetInt("hasdoneTutorial_"+difficulty, 0) >= 1;
    }

    protected void SetDoneTutorialBoard(int difficulty)
    {
        PlayerPrefs.SetInt("hasdoneTutorial_"+difficulty, 1);
    }

    protected bool hasDoneTutorialBoard;
}
