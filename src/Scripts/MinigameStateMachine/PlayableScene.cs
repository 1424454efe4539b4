/*
 * Scene component that holds the pause screen and the level input list for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayableScene : MonoBehaviour
{
    public PauseScreen pauseScreen;
    public List<LevelInput> inputs = new List<LevelInput>();
}
