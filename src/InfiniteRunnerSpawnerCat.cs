/*
 * Chooses which board prefabs an endless runner spawns next, then places them. SpawnObstacles
 * picks a weighted count, asks GetPrefabFromList for each board, and positions it from its
 * collider bounds with a random rotation, either instantiated or taken from the object pool.
 * GetPrefabFromList checks sources in a fixed order: a forced board, an active tutorial, the
 * difficulty step (tutorial, then boss pack), the boss pack's remaining boards, and finally a
 * random draw from the current difficulty's pool. Tutorial completion is kept per category in a
 * dictionary and in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfiniteRunnerSpawnerCat : PrefabSpawner
{
    /// <summary>
    /// eg. {{nemo,anglerfish,starfish,nemo},
    ///     {walrus1,walrus2,seaturtle,bluetang},
    ///     {custom1,fishnhook,shark}};
    /// </summary>
    [System.Serializable]
    public class PoolEntry
    {
        //NOT A LIST OF TUTORIALS
        public GameObject[] pool;
        /// <summary>
        /// Boards drawn at this level before difficulty rises; subPools[i] serves difficulty i+1,
        /// since difficulty 0 uses prefabs.
        /// </summary>
        public int spawnNum = 4;
    }
    public PoolEntry[] subPools;

    [System.Serializable]
    public class BossPack
    {
        public int difficulty;
        public GameObject[] boards;
    }

    /// <summary>
    /// eg. {{0, tt.tag, {dnile, manta,dnile},2}, {2, tt.tag, {haditsarena, shipwreck,dolconegg},2}}
    /// </summary>
    [System.Serializable]
    public class TutorialBoards
    {
        public BoardData.CATEGORY tag;
        public int difficulty;
        public GameObject[] boards;
        /// <summary>
        /// Board index at which the tutorial is recorded as done; with the default 2, showing the
        /// third board marks it done even if more boards follow.
        /// </summary>
        public int doneTutorialAt = 2;
    }
    public TutorialBoards[] tutorialBoards;
    public BossPack[] bossPacks;
    protected BossPack currBossPack;
    protected int bpIdx;
    /// <summary>
    /// Quota for difficulty 0; higher levels use subPools[d-1].spawnNum instead.
    /// </summary>
    public int firstSpawnNum = 3;
    public void SetNextPrefabSpawn(GameObject go)
    {
        nextPrefabToSpawn = go;
    }
    /// <summary>
    /// Searches prefabs, then each sub-pool, then each boss pack, and takes the first board whose
    /// name matches; an unmatched name leaves any earlier choice in place.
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
        foreach (BossPack bp in bossPacks)
        {
            foreach (GameObject go in bp.boards)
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
        // Walks the cumulative weights, leaving spawnNum at the last index whose running total was
        // at most rand. With weights {1,2,1} and rand 1.5, pick goes 0 then 1 then 3, so indices 0
        // and 1 enter the loop and spawnNum ends as 1.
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
        // spawnNum is decremented before use, so the array fills from its last slot down to index
        // 0.
        while (spawnNum-- > 0)
        {
            GameObject go = GetPrefabFromList();
            // One null board makes the whole call return null, even after earlier boards in this
            // batch were spawned.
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
			
            // The spawned copy is placed again using its own collider bounds as the size passed to
            // GetSpawnPos.
            col = newObj.GetComponent<Collider2D>();
            if (col != null)
            {
                newObj.transform.position = GetSpawnPos(col.bounds.size);
            }
			
            returnObjs[spawnNum] = newObj;
        }
        return returnObjs;
    }
	
    /// <summary>
    /// Builds working lists: allPools[0] copies prefabs and allPools[i+1] copies subPools[i], so
    /// draws remove entries from these lists rather than from the serialized arrays.
    /// </summary>
    void Start()
    {
        allPools = new List<List<GameObject>>();
        allPools.Add(new List<GameObject>(prefabs));
        for (int i = 0; i < subPools.Length; i++)
        {
            allPools.Add(new List<GameObject>(subPools[i].pool));
        }
    }
    //mixes tutorials and non-tutorials
    //depends on the Tutorial Boards tags, some can be breakloops
    //keeps track of done tutorials
    protected GameObject nextPrefabToSpawn;
    protected int currDifficulty;
    protected int internalCount;
    protected GameObject GetPrefabFromList()
    {
        // A board set by SetNextPrefabSpawn is used once, then cleared, and does not count toward
        // the quota.
        if (nextPrefabToSpawn != null)
        {
            GameObject go = nextPrefabToSpawn;
            nextPrefabToSpawn = null;
            return go;
        }
        
        GameObject retGo = null;

        // Continues an active tutorial, counting each of its boards toward the quota; when it runs
        // out, ProcessTutorialBoard clears currTutorial itself.
        if (currTutorial != null)
        {
            retGo = ProcessTutorialBoard();
            if (retGo != null)
            {
                internalCount++;
                return retGo;
            }
            if (currTutorial != null)
            {
                currTutorial = null;
            }
        }

        // At the quota, an undone tutorial allowed at this difficulty is offered first and its
        // first board is returned uncounted, so the quota check runs again on later calls. Only
        // when no tutorial board comes back are a boss pack chosen, the count reset, and
        // difficulty raised, capped at the last pool.
        if ((currDifficulty == 0 && internalCount >= firstSpawnNum) || (currDifficulty > 0 && internalCount >= subPools[currDifficulty-1].spawnNum))
        {
            currTutorial = GetUndoneTutorial(currDifficulty);
            // Starting at -1 makes the first ProcessTutorialBoard call return board 0; a null
            // tutorial yields null.
            currTutBoardIdx = -1;
            retGo = ProcessTutorialBoard();
            if (retGo != null)
            {
                return retGo;
            }
            currBossPack = GetBossPack(currDifficulty);
            internalCount = 0;

            currDifficulty = Mathf.Min(currDifficulty + 1, allPools.Count - 1);
        }

        // A chosen boss pack's boards come out in order, one per call and uncounted, before pool
        // draws resume.
        if (currBossPack != null)
        {
            return GetBoardFromBossPack();
        }
        
        //first 3 are fixed spawn from allPool idx0
        //idx1 from SubPools[0], idx1 can be repeated 4x.
        //idx2 from subPools[1], 4x
        //idx3 from subPools[2], 4x
        
        if (currDifficulty >= allPools.Count)
        {
            currDifficulty = allPools.Count - 1;
        }
        // An emptied pool refills from its source array, so each board appears once per cycle
        // before any repeat.
        List<GameObject> pool = allPools[currDifficulty];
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
        // The random pick stays in the pool until accepted; a board without BoardData, or with no
        // undone tag, is removed and counted.
        retGo = pool[Random.Range(0, pool.Count)];
        BoardData bd = retGo.GetComponent<BoardData>();
        if (bd == null)
        {
            pool.Remove(retGo);
            internalCount++;
        }
        else
        {
            // If the board carries an undone tag, the first tutorial set with that tag starts from
            // board 0, and its first board is spawned in place of the pick, which stays in the
            // pool.
            BoardData.CATEGORY tag = GetUndoneTuts(bd);
            if (tag == BoardData.CATEGORY.NONE)
            {
                pool.Remove(retGo);
                internalCount++;
            }
            else
            {
                if (tutorialBoards != null)
                {
                    for (int i = 0; i < tutorialBoards.Length; i++)
                    {
                        if (tutorialBoards[i].tag == tag)
                        {
                            currTutorial = tutorialBoards[i];
                            break;
                        }
                    }
                }
                currTutBoardIdx = -1;
                GameObject go = ProcessTutorialBoard();
                
                // With no tutorial set for the tag, the tag is marked done so the same board won't
                // trigger it again, and the pick is used.
                if (go == null)
                {
                    SetDoneTutorialBoard(tag);
                    pool.Remove(retGo);
                    internalCount++;
                }
                else
                {
                    // The tutorial's board replaces the pick uncounted; its later boards arrive
                    // through the currTutorial branch.
                    retGo = go;
                }
            }
        }
        return retGo;
    }
    protected List<List<GameObject>> allPools;
    /// <summary>
    /// Genrate tutorial boards one by one pick from pool (not yet done)
    /// </summary>
    /// <returns>The tutorial board.</returns>
    protected GameObject ProcessTutorialBoard()
    {
        
        if (currTutorial == null) {
            return null;
        }
        currTutBoardIdx++;
        // Marking done at this index, before the last board, records completion in PlayerPrefs
        // even if the run ends before the remaining boards appear.
        if (currTutBoardIdx == currTutorial.doneTutorialAt)
        {
            SetDoneTutorialBoard(currTutorial.tag);
        }

        if (currTutorial.boards.Length > currTutBoardIdx)
        {
            if (Debug.isDebugBuild) Debug.Log("Spawning tutorial board idx " + currTutBoardIdx);
            return currTutorial.boards[currTutBoardIdx];
        }
        // Past the last board, completion is recorded and the state reset, so callers fall back to
        // normal selection.
        SetDoneTutorialBoard(currTutorial.tag);
        currTutorial = null;
        currTutBoardIdx = -1;
        return null;
    }
    
    /// <summary>
    /// Gets the boss pack from the specific difficulty, if any.
    /// </summary>
    /// <returns>The boss pack.</returns>
    /// <param name="difficulty">Difficulty.</param>
    protected BossPack GetBossPack(int difficulty)
    {
        // Returns a random pack whose difficulty matches exactly and resets bpIdx so its boards
        // start from the first; returns null when none match.
        if (bossPacks == null) return null;
        List<BossPack> packs = new List<BossPack>();
        for (int i = 0; i < bossPacks.Length; i++)
        {
            if (bossPacks[i].difficulty == difficulty) packs.Add(bossPacks[i]);
        }
        if (packs.Count == 0) return null;
        bpIdx = 0;
        return packs[Random.Range(0, packs.Count)];
    }
    
    protected GameObject GetBoardFromBossPack()
    {
        GameObject retGo = currBossPack.boards[bpIdx];
        bpIdx++;
        // Clearing the pack after its last board sends GetPrefabFromList back to pool draws.
        if (bpIdx >= currBossPack.boards.Length) currBossPack = null;
        return retGo;
    }

    /// <summary>
    /// Per-instance cache, so PlayerPrefs is read at most once per tag.
    /// </summary>
    protected Dictionary<BoardData.CATEGORY, bool> doneTutTags;

    protected void SetDoneTutorialBoard(BoardData.CATEGORY tag)
    {
        if (doneTutTags == null) doneTutTags = new Dictionary<BoardData.CATEGORY, bool>();
        doneTutTags[tag] = true;
        PlayerPrefs.SetInt("hasdoneTutorialTag_"+(int)tag, 1);
    }

    protected bool HasDoneTutorial(BoardData.CATEGORY tag)
    {
        if (doneTutTags == null) doneTutTags = new Dictionary<BoardData.CATEGORY, bool>();
        // An unseen tag is loaded from PlayerPrefs, where any nonzero value counts as done.
        if (!doneTutTags.ContainsKey(tag)) doneTutTags[tag] = PlayerPrefs.GetInt("hasdoneTutorialTag_"+(int)tag, 0) != 0;
        return doneTutTags[tag];
    }
    protected BoardData.CATEGORY GetUndoneTuts(BoardData bd)
    {
        // Returns the first tag, in the board's own order, whose tutorial isn't done, or NONE.
        if (bd.tags == null) return BoardData.CATEGORY.NONE;
        for (int i = 0; i < bd.tags.Length; i++)
        {
            if (!HasDoneTutorial(bd.tags[i])) return bd.tags[i];
        }
        return BoardData.CATEGORY.NONE;
    }
    
    protected TutorialBoards GetUndoneTutorial(int difficulty)
    {
        // Returns the first set in array order whose minimum difficulty currDifficulty has reached
        // and whose tag isn't done.
        for (int i = 0; i < tutorialBoards.Length; i++)
        {
            if (currDifficulty >= tutorialBoards[i].difficulty && !HasDoneTutorial(tutorialBoards[i].tag))
            {
                return tutorialBoards[i];
            }
        }
        return null;
    }
    protected TutorialBoards currTutorial;
    protected int currTutBoardIdx;
}
