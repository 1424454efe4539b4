/*
 * Groups an array of PlayerFashionInfo panels into one component.
 */
using UnityEngine;

public class MultiPlayerFashionInfo : MonoBehaviour
{
    public PlayerFashionInfo[] playerInfos;
}
