/*
 * Builds a paged list of board names from the spawner's main prefabs, sub-pools and boss packs,
 * and shows them on a fixed set of buttons. Pressing a named button tells the spawner which board
 * to spawn next and closes the side panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectBoard : MonoBehaviour
{
    public InfiniteRunnerSpawnerCat spawner = null;
    public GameObject firstBtn = null;
    /// <summary>
    /// Buttons per page: the scene's firstBtn plus six clones.
    /// </summary>
    protected int btnNum = 7;

    public SidePanel sidePanel = null;

    protected SelectBoardBtn[] btns = null;

    protected List<string> boardList = null;
    protected int currPage = 0;

    public void NextPage()
    {
        GoToPage(currPage + 1);
    }

    public void PrevPage()
    {
        GoToPage(currPage - 1);
    }

    public void OnPressed(string boardName)
    {
        spawner.SetNextPrefabSpawn(boardName);

        sidePanel.Return();
    }

    // Use this for initialization
    void Start()
    {
        InitList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    protected void InitList()
    {
        // InitList only runs once, because the list is built on the first call.
        if (boardList != null)
            return;

        //init this bitch
        boardList = new List<string>();

        for (int i = 0; i < spawner.prefabs.Length; ++i)
        {
            boardList.Add(spawner.prefabs[i].name);
        }

        foreach (InfiniteRunnerSpawnerCat.PoolEntry pool in spawner.subPools)
        {
            foreach (GameObject board in pool.pool)
            {
                boardList.Add(board.name);
            }
        }

        foreach (InfiniteRunnerSpawnerCat.BossPack bossPack in spawner.bossPacks)
        {
            foreach (GameObject board in bossPack.boards)
            {
                boardList.Add(board.name);
            }
        }

        //init buttons
        btns = new SelectBoardBtn[btnNum];

        btns[0] = firstBtn.GetComponent<SelectBoardBtn>();

        GameObject btnGO;

        for (int i = 1; i < btnNum; ++i)
        {
            btnGO = (GameObject)GameObject.Instantiate(firstBtn);
            btnGO.transform.SetParent(firstBtn.transform.parent, true);
            btnGO.transform.localScale = firstBtn.transform.localScale;
            // Each clone keeps firstBtn's parent and scale and is stacked 166 units below the
            // previous one.
            btnGO.transform.localPosition = firstBtn.transform.localPosition + Vector3.down * 166f * i;

            btns[i] = btnGO.GetComponent<SelectBoardBtn>();
        }

        GoToPage(0);
    }

    /// <summary>
    /// Shows names page × btnNum onward and blanks the unused buttons. A page that starts outside
    /// the list is ignored. For 15 names, pages 0 to 2 are valid, and page 2 shows index 14 plus
    /// six blank buttons.
    /// </summary>
    protected void GoToPage(int page)
    {
        int indexStart = page * btnNum;

        if (indexStart >= boardList.Count || indexStart < 0)
            return;

        currPage = page;

        for (int i = 0; i < btnNum; ++i)
        {
            if (i + indexStart < boardList.Count)
                btns[i].SetBoardName(boardList[i + indexStart]);
            else
                btns[i].SetBoardName(string.Empty);
        }
    }
}
