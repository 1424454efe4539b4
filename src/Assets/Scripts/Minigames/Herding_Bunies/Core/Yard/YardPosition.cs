/*
 * SetOpen toggles a yard exit. Open hides the fence and moves the collider to the MinigameBarrier
 * layer. Closed shows the fence and puts the collider on Default. YardPositions and YardSet only
 * group references.
 */
using UnityEngine;


public class YardPosition : MonoBehaviour
{
    [SerializeField] private HerdingMinigames_Positions position;
    public HerdingMinigames_Positions Position => position;
    public GameObject fence; 
    public Collider collider;
    public void SetOpen(bool open)
    {
        fence.SetActive(!open);
        if (open)
        {
            collider.gameObject.layer = LayerMask.NameToLayer("MinigameBarrier");
        }
        else
        {
            collider.gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }
}


public class YardPositions : MonoBehaviour
{
    public YardPosition[] positions;
}

public class YardSet : MonoBehaviour
{
    public BunnyYard yard;
    public BunnyYardExit yardExit;
    public YardPositions yardPositions;
}
