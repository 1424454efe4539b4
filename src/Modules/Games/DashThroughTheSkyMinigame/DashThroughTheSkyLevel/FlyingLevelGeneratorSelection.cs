/*
 * Chooses between two FlyingLevelGenerator components by game mode and forwards calls to the
 * chosen one. RefreshGenerator must run first to set selectedGenerator. ActivateGenerator then
 * finishes the previous selection, hides both generators and shows the chosen one, and
 * StartGenerator runs the chosen generator's setup coroutine to completion.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FlyingLevelGeneratorSelection : MonoBehaviour
{
    [SerializeField] private FlyingLevelGenerator predefinedGenerator = null;
    [SerializeField] private FlyingLevelGenerator proceduralGenerator = null;

    private FlyingLevelGenerator selectedGenerator = null;

    public void ActivateGenerator()
    {
        FinishGenerator();
        predefinedGenerator.gameObject.SetActive(false);
        proceduralGenerator.gameObject.SetActive(false);

        selectedGenerator.gameObject.SetActive(true);


    }

    public IEnumerator StartGenerator()
    {
        yield return StartCoroutine(selectedGenerator.StartGenerator());
    }

    /// <summary>
    /// Adventure picks the predefined generator and multiplayer the procedural one; any other mode
    /// keeps the previous choice, which may still be null.
    /// </summary>
    public FlyingLevelGenerator RefreshGenerator(MinigamePlayersType minigameMode)
    {
        switch (minigameMode)
        {
            case MinigamePlayersType.adventure:
                selectedGenerator = predefinedGenerator;
                break;
            case MinigamePlayersType.multiplayer:
                selectedGenerator = proceduralGenerator;
                break;
        }

        return selectedGenerator;
    }

    public void FinishGenerator()
    {
        if (selectedGenerator != null)
        {
            selectedGenerator.FinishGenerator();
        }
    }
}
