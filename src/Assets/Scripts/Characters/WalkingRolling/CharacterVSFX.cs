/*
 * Plays landing particles chosen by how fast the character was falling when it touched down.
 */
using UnityEngine;

[System.Serializable]
public class LandingFX
{
    public FXPlayer landingParticles;
    public float minLandingSpeed = 1;
}

public class CharacterVSFX : MonoBehaviour
{
    public FXPlayer driftingParticles;
    public LandingFX[] landingFXs;
    public FXPlayer takeOffVFX;
    public FXPlayer rollersBrakeParticles;
    public FXPlayer stepsFX;
    public FXPlayer magicFX;
    public CharacterSFX sfx;

    public void PlayLandingFX(MLPCharacter character)
    {
        Rigidbody body = character.bodyController.body;
        foreach (LandingFX fx in landingFXs)
        {
            // Only the first entry whose threshold is met plays. For example, with thresholds [6,
            // 1] and a fall speed of 4, the second entry plays, so the list should run from the
            // highest threshold to the lowest.
            if (fx.minLandingSpeed <= -body.velocity.y)
            {
                fx.landingParticles.Play();
                break;
            }
        }
    }
}
