/*
 * Shows or hides mesh renderers and light objects when a character whose MLPCharacter code is "SN"
 * enters or leaves a CharacterTrigger. Awake subscribes to the trigger's enter and exit events,
 * and OnDestroy removes those handlers. Exit always applies the opposite of the enter state, so
 * each enter flag and its exit flag work as a pair. InitializeAutoRenders fills the renderer list
 * from the children of gameObjectsToDeactivate; those objects stay active, and only their
 * renderers are toggled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowMeshesTrigger : MonoBehaviour
{
    public CharacterTrigger trigger;
    public List<MeshRenderer> individualMeshes;
    public List<GameObject> gameObjectsToDeactivate;
    public List<GameObject> lightsToDeactivate;
    [HideInInspector]
    public List<MeshRenderer> autoRenderofGameObjects;

    public bool TriggerOnEnterRender = true;
    [Space]
    public bool ShowRenderOnEnter=false;
    public bool TriggerOnExitRender = true;
    [Space]
    public bool TriggerOnEnterLights = true;
    [Space]
    public bool ShowLightsOnEnter = false;
    public bool TriggerOnExitLights = true;

    MLPCharacter sunny;


    void Awake()
    {
        // The trigger must be assigned before Awake, or these lines throw.
        trigger.onCharacterEnter += EnterCharacter;
        trigger.onCharacterExit += ExitCharacter;
    }

    private void EnterCharacter(GameObject character, GameObject thisGameObject)
    {
        if (TriggerOnEnterRender)
        {
            // Each block repeats this lookup, so the render and light flags work independently.
            sunny = character.GetComponent<MLPCharacter>();
            if (sunny!=null && sunny.code=="SN")
            {
                ShowRender(ShowRenderOnEnter);
            }
        }
        
        if (TriggerOnEnterLights)
        {
            sunny = character.GetComponent<MLPCharacter>();
            if (sunny != null && sunny.code == "SN")
            {
                ShowLights(ShowLightsOnEnter);
            }
        }
    }
    private void ExitCharacter(GameObject character, GameObject thisGameObject)
    {
        if (TriggerOnExitRender)
        {
            sunny = character.GetComponent<MLPCharacter>();
            if (sunny != null && sunny.code == "SN")
            {
                // For example, with ShowRenderOnEnter false, entering hides the meshes and exiting
                // shows them again.
                ShowRender(!ShowRenderOnEnter);
            }
        }
        

        if (TriggerOnExitLights)
        {

            sunny = character.GetComponent<MLPCharacter>();
            if (sunny != null && sunny.code == "SN")
            {
                ShowLights(!ShowLightsOnEnter);
            }
        }

    }

    void ShowRender(bool active)
    {
        //activate 3d render
        for (int i = 0; i < individualMeshes.Count; i++)
        {
            individualMeshes[i].enabled = active;
        }
        for (int i = 0; i < autoRenderofGameObjects.Count; i++)
        {
            var autoMesh = autoRenderofGameObjects[i];
            // Skips renderers that were destroyed after the list was built.
            if (null != autoMesh)
                autoMesh.enabled = active;
        }
    }


    void ShowLights(bool active)
    {
        //activate 3d lights renders
        for (int i = 0; i < lightsToDeactivate.Count; i++)
        {
            // Lights are toggled as whole GameObjects, not as Light components.
            lightsToDeactivate[i].SetActive(active);
        }
    }
    private void OnDestroy()
    {

        // Unity's null check is also true for a trigger that has already been destroyed.
        if (null != trigger)
        {
            trigger.onCharacterEnter -= EnterCharacter;
            trigger.onCharacterExit -= ExitCharacter;
        }
    }

    /// <summary>
    /// Get the meshrenders of child gameobject automatically for each trigger.
    /// </summary>
    public void InitializeAutoRenders()
    {
        // Replaces any trigger set in the inspector with the one on this object.
        trigger=GetComponent<CharacterTrigger>();

        // A new list each time, so repeated calls do not add duplicates.
        autoRenderofGameObjects = new List<MeshRenderer>();
        for (int i = 0; i < gameObjectsToDeactivate.Count; i++)
        {
            autoRenderofGameObjects.AddRange(gameObjectsToDeactivate[i].GetComponentsInChildren<MeshRenderer>());
        }
    }

}
