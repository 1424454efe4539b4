/*
 * Picks up an item when a character enters its trigger. On enable it listens to the trigger and
 * adds the visuals to the guide system as a destination. On the first entry it hides the visuals
 * and the trigger, spawns the pickup effect, removes the guide destination, plays a random pick
 * sound if LevelSounds exists, and reports done. PickElementsQuestNode reads picked as soon as
 * that report arrives.
 */
using UnityEngine;

public class PickTriggerNode : GameNode
{
    public CharacterTrigger characterTrigger;
    public GameObject visuals;

    public bool picked;

    public GameObject pickupVFX;

    void OnEnable()
    {
        characterTrigger.onCharacterEnter += OnCharacterEnter;

        GuideSystem guideSystem = GetResource<GuideSystem>();
        var priorityDestination = visuals.transform.GetComponent<GuideDestinationPriority>();
        if (priorityDestination != null)
        {
            guideSystem.AddDestination(priorityDestination.Destination);
        }
        else
        {
            guideSystem.AddDestination(new DestinationPoint(visuals.transform));
        }
        
    }

    void OnDisable()
    {
        characterTrigger.onCharacterEnter -= OnCharacterEnter;
        // Switches the trigger back on, since a pick turns it off.
        characterTrigger.gameObject.SetActive(true);
    }

    public override void ResetNode(bool active = true)
    {
        picked = false;
        visuals.SetActive(true);
    }

    void OnCharacterEnter(GameObject character, GameObject other)
    {
        // Only the first entry counts; later entries do nothing until ResetNode.
        if (!picked)
        {
            picked = true;
            visuals.SetActive(false);
            characterTrigger.gameObject.SetActive(false);

            // The effect is placed where the visuals were and takes their rotation.
            Instantiate(pickupVFX, visuals.transform.position, visuals.transform.rotation);

            GuideSystem guideSystem = GetResource<GuideSystem>();
            var priorityDestination = visuals.transform.GetComponent<GuideDestinationPriority>();
            if (priorityDestination != null)
            {
                guideSystem.RemoveDestination(priorityDestination.Destination);
            }
            else
            {
                guideSystem.RemoveDestination(new DestinationPoint(visuals.transform));
            }


            LevelSounds levelSounds = GetResource<LevelSounds>();
            if (levelSounds)
            {
                levelSounds.pickSounds.PlayRandom();
            }

            onStepDone(this);
        }
    }
}
