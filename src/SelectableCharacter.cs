/*
 * Character slot whose state lives in its Animator's bools: Unlocked and Available flags, plus 1P
 * and 2P highlights of which Select sets only one.
 */
using UnityEngine;

public class SelectableCharacter : MonoBehaviour
{
    public DataObject dataObject; 
    public Selectable selectable;

    public MinigamePJ pj;

    public GameObject[] playerItems;

    /// <summary>
    /// With no data object the character counts as unlocked; otherwise a missing "score" key locks
    /// it. The return value is true when locked, the opposite of what is passed to Unlocked.
    /// </summary>
    public bool CheckInitialUnlock()
    {
        bool isLocked = false;
        if (dataObject!=null)
		{
            isLocked = !dataObject.GetObject().ContainsKey("score");
        }
        Unlocked(!isLocked);
        return isLocked;
    }

    /// <summary>
    /// Player 0 maps to "1P" and any other value to "2P". The bounds check means a player index
    /// with no item only changes the animator.
    /// </summary>
    public void Select(int player)
    {
        var animator = GetComponent<Animator>();

        animator.SetBool("1P", false);
        animator.SetBool("2P", false);
        animator.SetBool(player == 0 ? "1P" : "2P", true);
        selectable.Select();

        if (0 <= player && player < playerItems.Length) 
            playerItems[player].SetActive(true);

    }

    public void Unselect()
    {
        var animator = GetComponent<Animator>();

        selectable.Unselect();
        animator.SetBool("1P", false);
        animator.SetBool("2P", false);

        foreach(var item in playerItems)
        {
            item.SetActive(false);
        }
    }

    public void Unlocked(bool unlocked)
    {
        GetComponent<Animator>().SetBool("Unlocked", unlocked);
    }

    public bool IsUnlocked()
    {
        return GetComponent<Animator>().GetBool("Unlocked");
    }

    public void Available(bool av)
    {
        GetComponent<Animator>().SetBool("Available", av);
    }

    public bool IsAvailable()
    {
        return GetComponent<Animator>().GetBool("Available");
    }
}
