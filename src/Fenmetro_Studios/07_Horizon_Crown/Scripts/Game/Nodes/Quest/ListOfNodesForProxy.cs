/*
 * Holds a list of game nodes for other components to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListOfNodesForProxy : MonoBehaviour
{
    public List<GameNode> listOfNodes;
}
