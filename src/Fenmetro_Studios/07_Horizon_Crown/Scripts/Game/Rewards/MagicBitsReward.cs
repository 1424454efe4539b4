/*
 * Spawns magicBitsAmount magic bits above the character when the reward is granted. Each bit gets
 * physics, follows the character's body after a staggered delay, and is registered with the reward
 * node. Each bit starts at a random spot and is pushed down. Afterwards collisions are turned off
 * between every pair of bits and between each bit and the character's spine colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagicBitsReward : MonoBehaviour, IReward 
{
    public int magicBitsAmount;
    public float radius;
    public GameObject magicBitPrefab;

    [SerializeField]
    private float timeToFollowSunny = 0.25f;
    [SerializeField]
    private float areaSize = 1f;
    [SerializeField]
    private float heightToSpawnMagicBits = 1f;
    [SerializeField]
    private float incrementalDelayToFollowSunny;

    private List<MagicBit> instantiatedMagicBits;

    public void GetReward(RewardNode node)
    {
        instantiatedMagicBits = new List<MagicBit>();

        MLPCharacter character = node.GetCharacter();
        // Gathers the spine's colliders so the bits pass through the character instead of bouncing
        // off it.
        List<Collider> mlpColliders = new List<Collider>(character.bodyController.spineCollider.GetComponentsInChildren<Collider>());
        mlpColliders.Add(character.bodyController.spineCollider.GetComponent<Collider>());

        // Setup
        for (int i = 0; i < magicBitsAmount; i++)
        {
            GameObject obj = Instantiate(magicBitPrefab, character.transform.position + Vector3.up * heightToSpawnMagicBits, Quaternion.identity);

            MagicBit magicBit = obj.GetComponent<MagicBit>();
            instantiatedMagicBits.Add(magicBit);


            magicBit.SetMagicBitStatus(false);
            magicBit.Collider.isTrigger = false;

            magicBit.Body.isKinematic = false;
             // The follow delay grows with the index; with 0.25 and an increment of 0.1, bit 2
             // waits 0.45 seconds.
             magicBit.ForceFollowTarget(character.bodyController.body, timeToFollowSunny + i * incrementalDelayToFollowSunny);

            node.SubscribeToMagicBits(magicBit);

            // A random point inside a sphere of radius areaSize, centred heightToSpawnMagicBits
            // above the character.
            Vector3 randomSpawnPos = UnityEngine.Random.insideUnitSphere * areaSize;
            randomSpawnPos += Vector3.up * heightToSpawnMagicBits;

            magicBit.transform.position = character.transform.position + randomSpawnPos;
            // Earlier bits are pushed harder: with 5 bits, bit 0 gets 50 and bit 4 gets 10.
            magicBit.Body.AddForce(Vector3.down * 10 * (magicBitsAmount - i));
        }

        for (int i = 0; i < magicBitsAmount; i++)
        {
            // Starting at i + 1 handles each pair of bits once.
            for (int j = i + 1; j < magicBitsAmount; ++j)
            {
                Physics.IgnoreCollision(instantiatedMagicBits[i].Collider, instantiatedMagicBits[j].Collider);
            }

            for (int j = 0; j < mlpColliders.Count; ++j)
            {
                Physics.IgnoreCollision(instantiatedMagicBits[i].Collider, mlpColliders[j]);
            }
        }
    }
}
