/*
 * Once the linked FallingObject finishes falling, waits delay seconds in a coroutine, then sets
 * every listed GameObject active or inactive according to value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnableObjectAfterFalling : MonoBehaviour
{
    public FallingObject fallingObject;
    public float delay;
    public List<GameObject> gameObjects = new List<GameObject>();
    public bool value = true;

    private void OnEnable()
    {
        fallingObject.onFinishFalling += OnFallingDone;
    }

    private void OnDisable()
    {
        fallingObject.onFinishFalling -= OnFallingDone;
    }

    private void OnFallingDone()
    {
        // The coroutine runs on this component, so deactivating its GameObject during the delay
        // stops it before any objects change.
        StartCoroutine(ActivateObjects());
    }

    private IEnumerator ActivateObjects()
    {
        yield return new WaitForSeconds(delay);
        foreach(GameObject gameObject in gameObjects)
        {
            gameObject.SetActive(value);
        }
    }
}
