/*
 * Activates one mud chosen at random from mudList, deactivates the rest, then activates its own
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class CrabsMudSelector : MonoBehaviour
{
    [SerializeField]
    HerdingMinigames_Positions position;
    [SerializeField]
    List<CrabsMud> mudList;

    public HerdingMinigames_Positions Position => position; 

    public void Initialize()
    {
        // The integer overload of Random.Range excludes the upper bound. With three muds it
        // returns 0, 1 or 2, so exactly one mud stays active.
        int mudChosen = Random.Range(0, mudList.Count);
        for (int i = 0; i < mudList.Count; i++)
        {
            mudList[i].gameObject.SetActive(mudChosen == i);
        }
        gameObject.SetActive(true);
    }
}
