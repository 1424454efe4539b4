/*
 * Chooses between a predefined and a procedural level generator by game mode and controls the
 * chosen one. RefreshGenerator must run before ActivateGenerator, because ActivateGenerator
 * dereferences the selection without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunnerLevelGeneratorSelection : MonoBehaviour
{
    [SerializeField] private RunnerLevelGenerator predefinedGenerator;
    [SerializeField] private RunnerLevelGenerator proceduralGenerator;

    private RunnerLevelGenerator selectedGenerator;

    /// <summary>
    /// Finishes the old selection, hides both generators and then shows only the selected one.
    /// </summary>
    public void ActivateGenerator()
    {
        FinishGenerator();
        
        predefinedGenerator.gameObject.SetActive(false);
        proceduralGenerator.gameObject.SetActive(false);
        
        selectedGenerator.gameObject.SetActive(true);
    }

    /// <summary>
    /// Yields until the selected generator's own coroutine completes.
    /// </summary>
    public IEnumerator StartGenerator()
    {
        yield return StartCoroutine(selectedGenerator.StartGenerator());
    }

    public RunnerLevelGenerator RefreshGenerator(MinigamePlayersType minigameMode)
    {
        // Only adventure and multiplayer change the selection. Any other mode keeps and returns
        // the previous choice, which is null if none was ever made.
        switch (minigameMode )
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

    public void DeasctivateGenerator()
    {
        if ( selectedGenerator != null )
        {
            selectedGenerator.gameObject.SetActive(false);
        }
    }

    public void FinishGenerator()
    {
        if ( selectedGenerator != null )
        {
            selectedGenerator.FinishGenerator();
        }
    }
}
