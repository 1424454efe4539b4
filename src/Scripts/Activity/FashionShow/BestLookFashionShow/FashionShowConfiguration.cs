/*
 * Tuning asset for the fashion show: beat length, game length, piece count curves, speeds and hit
 * progression tiers. It also keeps a runtime elapsed time that is set from outside.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/FashionShowConfiguration", order = 8)]
public class FashionShowConfiguration : ScriptableObject
{
    [SerializeField] public float beat = 0.5f;
    [SerializeField] public float gameTime = 30;
    [SerializeField] public float maxPieces = 10;
    [SerializeField] public float[] speeds;
    [SerializeField] public AnimationCurve min;
    [SerializeField] public AnimationCurve max;
    [SerializeField] public AnimationCurve singleBeatProbability;
    [SerializeField] public FashionShowHitProgression[] hitsProgression;
    float totalTime;

    /// <summary>
    /// Example: maxPieces 10 with min 0.2 and max 0.5 at this step gives 1 plus a random float from
    /// 2 to 5, so a result from 3 to 6.
    /// </summary>
    public float GetQty(float step)
    {
        float a = min.Evaluate(step);
        float b = max.Evaluate(step);
        return 1 + Random.Range(maxPieces * a, maxPieces * b);
    }

    public float GetSingleDistanceProbability()
    {
        // Elapsed time as a 0 to 1 fraction of gameTime; with gameTime 30 and totalTime 15, the
        // curve is read at 0.5.
        float a = Mathf.Clamp01(totalTime / gameTime);
        return singleBeatProbability.Evaluate(a);
    }

    public void SetTime(float time)
    {
        totalTime = time;
    }

    public float GetTime()
    {
        return totalTime;
    }

    /// <summary>
    /// Returns the last tier whose minHits is at most correct, falling back to the first tier. With
    /// minHits 0, 5 and 10 and correct 7, it returns the second tier; an empty array throws on the
    /// first read.
    /// </summary>
    public FashionShowHitProgression GeHitProgression(int correct)
    {
        FashionShowHitProgression result = hitsProgression[0];

        for (int i = 0; i < hitsProgression.Length; i++)
        {
            FashionShowHitProgression hit = hitsProgression[i];

            if (correct >= hit.minHits)
                result = hit;
        }

        return result;
    }
}
