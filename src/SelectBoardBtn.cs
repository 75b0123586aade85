/*
 * Holds one board name for a SelectBoard page button, shows it as label text and forwards presses
 * to the parent controller unless the slot is blank.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectBoardBtn : MonoBehaviour
{
    public SelectBoard parentController;

    public Text btnText;
    protected string boardName = string.Empty;

    public void SetBoardName(string val)
    {
        boardName = val;

        btnText.text = val;
    }

    public void OnPress()
    {
        if (boardName == string.Empty)
            return;

        parentController.OnPressed(boardName);
    }
}
