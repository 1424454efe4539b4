/*
 * Initialize keeps one random BunnyMud from mudList active, hides the rest, then shows the
 * selector. BunnyMudsPositions only holds the selectors.
 */
using System.Collections.Generic;
using UnityEngine;

public class BunnyMudSelector : MonoBehaviour
{
    [SerializeField] private HerdingMinigames_Positions position;
    public HerdingMinigames_Positions Position => position;
    [SerializeField] private List<BunnyMud> mudList;

    public void Initialize()
    {
        // Integer Random.Range excludes the max, so rnd is a valid index.
        int rnd = Random.Range(0, mudList.Count);
        for (int i = 0; i < mudList.Count; i++)
        {
            mudList[i].gameObject.SetActive(rnd == i);
        }
        this.gameObject.SetActive(true);
    }
    
}

public class BunnyMudsPositions : MonoBehaviour
{
    [SerializeField] private BunnyMudSelector[] mudPositions;
    public BunnyMudSelector[] MudPositions => mudPositions;
}
