/*
 * Game-logic base that, on Instantiate, creates two new scores of type T and exposes them as the
 * base Score array.
 */
using System.Collections.Generic;

public abstract class MinigameCore<T> : MinigameBase where T : Score, new()
{
    public T[] Scores { get; private set; }

    public override void Instantiate(MinigamePlayersType minigameMode, List<MLPCharacter> characters)
    {
        base.Instantiate(minigameMode, characters);

        // Always two slots, even in adventure mode.
        Scores = new T[2];
        for (int i = 0; i < Scores.Length; i++)
        {
            Scores[i] = new T();
        }
    }

    public sealed override Score[] GetScores()
    {
        Score[] result = Scores;
        return result;
    }
}
