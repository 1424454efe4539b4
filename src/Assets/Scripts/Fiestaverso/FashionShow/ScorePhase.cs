/*
 * Declares ScoreNode, a MonoBehaviour with no fields and no per-frame work.
 */
using UnityEngine;

public class ScoreNode : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
