/*
 * Starts the particle system and deactivates every object in deactivateGO; nothing is destroyed
 * here.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostFX : MonoBehaviour
{
    public ParticleSystem partSystem;
    public List<GameObject> deactivateGO;
    public void PlayFXAndDestroy()
    {
        partSystem.Play();
        foreach (var go in deactivateGO)
        {
            go.SetActive(false);
        }
    }
}
