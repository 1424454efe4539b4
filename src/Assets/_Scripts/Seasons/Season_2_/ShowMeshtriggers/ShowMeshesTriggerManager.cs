/*
 * Gathers the mesh renderers of all child ShowMeshesTrigger components into one list, so a
 * cinematic can force them all visible and afterwards restore each one.
 * InitializeListWithChildrenMeshes must run first: it builds the renderer list and a state list of
 * equal length, and the two are matched by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowMeshesTriggerManager : MonoBehaviour
{

    [HideInInspector]
    public List<MeshRenderer> autoRenderofGameObjects = new List<MeshRenderer>();
    [HideInInspector]
    public List<bool> renderGameObjectsState;

    private bool cinematicMode;


    public void StartCinematicMode()
    {
        cinematicMode = true;
        //Save the render state and show 3d meshes
        for (int i = 0; i < autoRenderofGameObjects.Count; i++)
        {
            if (autoRenderofGameObjects[i] != null)
            {
                // Each renderer's enabled flag is saved at its own index before it is forced on;
                // null entries are skipped and keep their old saved value.
                renderGameObjectsState[i] = autoRenderofGameObjects[i].enabled;
                autoRenderofGameObjects[i].enabled = true;
            }
        }
    }
    /// <summary>
    /// Restore the render state saved when the cinematic mode started
    /// </summary>
    public void EndCinematicMode()
    {
        // The flag makes an end call without a matching start do nothing, so saved states that
        // were never captured are not applied.
        if (cinematicMode)
        {
            for (int i = 0; i < autoRenderofGameObjects.Count; i++)
            {
                if (autoRenderofGameObjects[i] != null)
                {
                    autoRenderofGameObjects[i].enabled = renderGameObjectsState[i];
                }
            }
        }

        cinematicMode = false;
    }

    /// <summary>
    /// Get the render all for child Gameobject
    /// </summary>
    public void InitializeListWithChildrenMeshes(bool inPrefab = false)
    {
        autoRenderofGameObjects = new List<MeshRenderer>();
        renderGameObjectsState = new List<bool>();
        var meshesTriggers = GetComponentsInChildren<ShowMeshesTrigger>();
        for (int j = 0; j < meshesTriggers.Length; j++)
        {
            meshesTriggers[j].InitializeAutoRenders();

            autoRenderofGameObjects.AddRange(meshesTriggers[j].autoRenderofGameObjects);
            autoRenderofGameObjects.AddRange(meshesTriggers[j].individualMeshes);
        }

        for (int i = 0; i < autoRenderofGameObjects.Count; i++)
        {
            renderGameObjectsState.Add(false);
        }
    } 
}
