/*
 * Makes a bunny jump once. After SetInfo supplies the minigame and level generator and clears the
 * jumped flag, each frame checks every character and fires "Jump" the first time the generator's
 * GetTimeBunny reports one within jumpTime.
 */
using UnityEngine;

public class BunnyJump : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private float jumpTime = 1f;

    private MinigameCore<Score> minigameCore;
    private RunnerLevelGenerator levelGenerator;
    private bool jumped;

    public void SetInfo(MinigameCore<Score> core, RunnerLevelGenerator generator)
    {
        minigameCore = core;
        levelGenerator = generator;
        jumped = false;
    }

    private void Update()
    {
        if (jumped || levelGenerator == null)
        {
            return;
        }

        foreach (MLPCharacter character in minigameCore.Characters)
        {
            if (levelGenerator.GetTimeBunny(transform.position, character.transform) <= jumpTime)
            {
                jumped = true;
                animator.SetTrigger("Jump");
                return;
            }
        }
    }
}
