/*
 * Holds a minigame scene name, set in the Inspector and defaulting to "FashionShow".
 */
using UnityEngine;

public class MinigameSession : MonoBehaviour
{
    public string scene = "FashionShow";
}
