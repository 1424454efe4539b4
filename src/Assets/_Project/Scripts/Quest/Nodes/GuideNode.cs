/*
 * Quest steps that drive the GuideSystem resource. Most act in OnEnable and complete on their
 * first Update, so the step ends one frame after it starts. The three Skip overrides repeat their
 * action before base.Skip, so a skipped step still leaves the guide as the step sets it. The two
 * destination nodes add or remove a DestinationPoint on their first Update, then deactivate
 * themselves and complete on the next.
 */
using UnityEngine;

/// <summary>
/// Completes on the first Update after enabling.
/// </summary>
public class EnableGuideSystem : GameNode
{
    void OnEnable()
    {
        var guideSystem = GetResource<GuideSystem>("");
    }

    void Update()
    {
        onStepDone(this);
    }
}



/// <summary>
/// Forces the guide to show on enable, and again when skipped.
/// </summary>
public class ForceGuideToShow : GameNode
{
    void Update()
    {
        onStepDone(this);
    }

    void OnEnable()
    {
        ForceShow();
    }

    void ForceShow()
    {
        var guideSystem = GetResource<GuideSystem>("");
        guideSystem.ForceGuideToShow();
    }

    public override void Skip(System.Action skipDone)
    {
        ForceShow();
        base.Skip(skipDone);
    }
}

public class GuideDestinationByNameNode : GameNode
{
    public bool active;
    public string destinationName;
    Transform destination;

    bool done = false;

    void OnEnable()
    {
        done = false;

        // The destination is looked up by name once per enable. A name that resolves to nothing
        // leaves it null, and Update then logs an error instead of changing the guide.
        destination = GetResource<Transform>(destinationName);        
    }

   void Update()
    {
        // done splits the work over two frames: the first Update changes the guide, and the second
        // deactivates the object and completes the step.
        if(!done)
        {
            done = true;

            if(destination)
            {
                var guideSystem = GetResource<GuideSystem>("");
                var gdp = destination.GetComponent<GuideDestinationPriority>();
                DestinationPoint point;
                // A GuideDestinationPriority on the target supplies its own point; otherwise a
                // point is built from the transform and int.MaxValue.
                if(gdp != null)
                {
                    point = gdp.Destination;
                }
                else
                {
                    point = new DestinationPoint(destination, int.MaxValue);
                }
                
                // active chooses between adding and removing, so one node type can both start and
                // end guiding to a destination.
                if(active)
                    guideSystem.AddDestination(point);
                else
                    guideSystem.RemoveDestination(point);
            }
            else
                Debug.LogError("GuideDestinationNode.destination is null");
        }
        else
        {
            gameObject.SetActive(false);
            onStepDone(this);
        }
    }
}

/// <summary>
/// Same two-frame flow as GuideDestinationByNameNode, with the destination assigned directly
/// instead of looked up by name.
/// </summary>
public class GuideDestinationNode : GameNode
{
    public bool active;
    public Transform destination;

    bool done = false;

    void OnEnable()
    {
        done = false;
    }

    void Update()
    {
        if(!done)
        {
            done = true;

            if(destination)
            {
                var guideSystem = GetResource<GuideSystem>("");
                var gdp = destination.GetComponent<GuideDestinationPriority>();
                DestinationPoint point;
                if(gdp != null)
                {
                    point = gdp.Destination;
                }
                else
                {
                    point = new DestinationPoint(destination, int.MaxValue);
                }
                
                if(active)
                    guideSystem.AddDestination(point);
                else
                    guideSystem.RemoveDestination(point);
            }
            else
                Debug.LogError("GuideDestinationNode.destination is null");
        }
        else
        {
            gameObject.SetActive(false);
            onStepDone(this);
        }
    }
}

public class StartGuideSystem : GameNode
{
    void Update()
    {
        onStepDone(this);
    }

    void OnEnable()
    {
        StartGuide();
    }

    void StartGuide()
    {
        var guideSystem = GetResource<GuideSystem>("");
        guideSystem.RestartGuide();
    }

    public override void Skip(System.Action skipDone)
    {
        StartGuide();
        base.Skip(skipDone);
    }
}

public class StopGuideSystem : GameNode
{
    void Update()
    {
        onStepDone(this);
    }

    void OnEnable()
    {
        StopGuide();
    }

    void StopGuide()
    {
        var guideSystem = GetResource<GuideSystem>("");
        guideSystem.StopGuide();
    }

    public override void Skip(System.Action skipDone)
    {
        StopGuide();
        base.Skip(skipDone);
    }
}

/// <summary>
/// Sets the navigator's OnCinematic flag from onCinematic on enable and completes on the first
/// Update.
/// </summary>
public class GuideSystemOnCinematicNode : GameNode
{
    public bool onCinematic;

    void OnEnable()
    {
        var guideSystem = GetResource<GuideSystem>("");
        guideSystem.navigator.OnCinematic = onCinematic;
    }

    void Update()
    {
        onStepDone(this);
    }
}
