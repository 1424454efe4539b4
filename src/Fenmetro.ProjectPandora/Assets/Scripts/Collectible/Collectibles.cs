/*
 * Keeps a list of child anchor objects and puts one instance of the collectible prefab under each
 * anchor, then counts down as those instances report being collected. AdjustAmountOfCollectibles
 * sets how many anchors exist. OnEnable spawns the instances when none exist, or reactivates the
 * existing ones, and resets the count. When the count reaches zero, onAllCollected is invoked.
 * ClearCollectibles destroys the instances so that the next enable spawns new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Collectibles : MonoBehaviour
{
    public GameObject collectiblePrefab;

    public System.Action onAllCollected = () => { };
    public AudioSource audioSource;
    public int total;

    List<FollowingCollectible> collectibles = new List<FollowingCollectible>();
    public List<GameObject> positions;
    public void AdjustAmountOfCollectibles(int amount)
    {
        // Example: with 3 anchors and amount 5, difference is 2, so "Position 3" and "Position 4"
        // are added.
        int difference = amount - positions.Count;
        int startingCount = positions.Count;
        if (difference > 0)
        {
            for (int i = 0; i < difference; i++)
            {
                GameObject newPosition = new GameObject();
                newPosition.transform.SetParent(this.transform);
                newPosition.transform.localPosition = Vector3.zero;
                newPosition.transform.localRotation = Quaternion.identity;
                newPosition.name = string.Format("Position {0}", i + startingCount);
                positions.Add(newPosition);
            }
        }
        else if (difference < 0)
        {
            // Example: with 3 anchors and amount 1, difference is -2, so indices 1 and 2 are
            // destroyed and then RemoveRange(1, 2) drops them from the list.
            for (int i = positions.Count + difference; i < positions.Count; i++)
            {
                DestroyImmediate(positions[i]);
            }
            positions.RemoveRange(positions.Count + difference, -difference);
        }
    }
    void OnCollected()
    {
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }

        total -= 1;

        // The exact-equality test fires the event once per countdown.
        if (total == 0)
        {
            onAllCollected.Invoke();
        }
    }
    private void OnEnable()
    {
        if (collectibles.Count > 0)
        {
            foreach (var col in collectibles)
            {
                col.gameObject.SetActive(true);
                // Removing the handler before adding it stops repeated enables from subscribing it
                // twice.
                col.onCollected -= OnCollected;
                col.onCollected += OnCollected;
            }
            total = positions.Count;
        }
        else
        {
            for (int i = 0; i < positions.Count; i++)
            {
                var colGO = GameObject.Instantiate(collectiblePrefab);
                colGO.transform.SetParent(positions[i].transform);
                colGO.transform.localPosition = Vector3.zero;
                colGO.transform.localRotation = Quaternion.identity;

                var col = colGO.GetComponent<FollowingCollectible>();
                col.onCollected += OnCollected;
                collectibles.Add(col);
            }
            total = positions.Count;
        }
    }
    internal void ResetCollectibles()
    {
        foreach (var col in collectibles)
        {
            col.gameObject.SetActive(false);
            // Deactivating and then reactivating each instance runs Unity's disable and enable
            // callbacks on it.
            col.gameObject.SetActive(true);
        }
        total = positions.Count;
    }

    public void ClearCollectibles()
    {
        foreach (FollowingCollectible col in collectibles)
        {
            Destroy(col.gameObject);
        }
        // With the list emptied, the next OnEnable takes the spawning branch.
        collectibles.Clear();
    }
}
