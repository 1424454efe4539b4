/*
 * Marks one element as having reached its zone when that element's collider enters the zone
 * trigger. While enabled, it lists the element as a guide destination and removes that destination
 * on arrival. It uses the element's own priority destination when present, or otherwise a new
 * point with int.MaxValue priority.
 */
using Fenmetro;

using UnityEngine;

public class ZoneElementNode : GameNode
{
    public int elementIndex = -1;
    public GameObject element;
    public TriggerEventsDetector zoneTrigger;

    public bool reachedZone;

    void OnEnable()
    {
        // Subscribing comes first, so the trigger still works when no guide system exists.
        zoneTrigger.onTriggerEnterEvent += OnElementEnter;
        GuideSystem guideSystem = GetResource<GuideSystem>("");
        GuideDestinationPriority guideDestinationPriority = element.transform.GetComponent<GuideDestinationPriority>();
        
        if (guideSystem == null)
        {
            return;
        }

        if (guideDestinationPriority != null)
        {
            guideSystem.AddDestination(guideDestinationPriority.Destination);
        }
        else
        {
            guideSystem.AddDestination(new DestinationPoint(element.transform, int.MaxValue));
        }
    }

    private void OnDisable()
    {
        zoneTrigger.onTriggerEnterEvent -= OnElementEnter;
    }

    private void OnElementEnter(Collider other)
    {
        if (other.gameObject == element)
        {
            GuideSystem guideSystem = GetResource<GuideSystem>("");
            GuideDestinationPriority guideDestinationPriority = element.transform.GetComponent<GuideDestinationPriority>();

            if (guideSystem)
            {
                if (guideDestinationPriority != null)
                {
                    guideSystem.RemoveDestination(guideDestinationPriority.Destination);
                }
                else
                {
                    guideSystem.RemoveDestination(new DestinationPoint(element.transform, int.MaxValue));
                }
            }

            // reachedZone is set before onStepDone, so listeners such as ElementsToZoneNode count
            // this element as arrived.
            reachedZone = true;
            onStepDone.Invoke(this);
        }
    }
}
