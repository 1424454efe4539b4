/*
 * Runs timed obstacle courses. ObstacleCourseGameNode switches on the course's collectibles and
 * obstacles and shows the mission screen. It starts the countdown once the setup sequence reports
 * done, and activates either the time-out node or the completion node when everything is collected
 * or time runs out. Its step is done when the completion node finishes. SimpleObstacleCourseNode
 * ends at a finish trigger instead. DismantleObstacleCourseNode tears a course down from inside a
 * sequence. The course state sits in the configuration resource, timerActive and currentTime.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Calls the course node's DismantleScene on enable and reports the step done from Update.
/// </summary>
public class DismantleObstacleCourseNode : GameNode {
    [SerializeField] private ObstacleCourseGameNode obstacleCourseGameNode;

    void OnEnable() {
        obstacleCourseGameNode.DismantleScene();
    }

    private void Update() {
        onStepDone(this);
    }
}

public class ObstacleCourseGameNode : GameNode
{
    public GameNode setupSequenceNode;
    public GameNode timeOutNode;
    public GameNode completionNode;

    /// <summary>
    /// configuration and missionScreen are fetched in OnEnable, and DismantleScene reads
    /// configuration, so the course node must have been enabled before DismantleScene is called
    /// from outside.
    /// </summary>
    protected MagicObstacleCourseConfiguration configuration;

    protected bool timerActive;
    protected float currentTime;
    protected MissionScreen missionScreen;

    void OnEnable()
    {
        configuration = GetResource<MagicObstacleCourseConfiguration>("");
        missionScreen = GetResource<MissionScreen>("");

        setupSequenceNode.onStepDone += OnSetupCompleted;
        completionNode.onStepDone += OnCompletionNodeFinished;
        SetupScene();
    }

    void OnDisable()
    {
        setupSequenceNode.onStepDone -= OnSetupCompleted;
        completionNode.onStepDone -= OnCompletionNodeFinished;
        DismantleScene();
    }

    void SetupScene()
    {
        configuration.collectiblesParent.gameObject.SetActive(true);
        configuration.collectiblesParent.onAllCollected += OnAllCollected;
        configuration.obstaclesParent.SetActive(true);
        configuration.ToggleObjects(false);

        currentTime = configuration.courseTime;

        ShowUI();
    }

    public virtual void DismantleScene()
    {
        // Unhooks every collectible, inactive ones included. Removing a handler that was never
        // added leaves the delegate unchanged.
        foreach (var element in configuration.collectiblesParent.GetComponentsInChildren<FollowingCollectible>(true))
        {
            element.onCollected -= OnElementCollected;
        }
        configuration.ToggleObjects(true);
        configuration.collectiblesParent.gameObject.SetActive(false);
        configuration.collectiblesParent.onAllCollected -= OnAllCollected;
        configuration.obstaclesParent.SetActive(false);
    }

    void OnSetupCompleted(GameNode node)
    {
        timerActive = true;
    }

    void OnAllCollected()
    {
        OnCourseFinished();
    }

    private void OnCourseFinished()
    {
        timerActive = false;
        // The time-out node is chosen only when the collectibles parent reports a total above zero
        // and the completion node is not already active. Otherwise the completion node is switched
        // on, time-out is switched off and ClearCollectibles runs. For example, the timer reaches
        // zero with a total of 3 and completion inactive, so the time-out node opens.
        if (0 < configuration.collectiblesParent.total && !completionNode.gameObject.activeInHierarchy)
        {
            timeOutNode.gameObject.SetActive(true);
        }
        else
        {
            completionNode.gameObject.SetActive(true);
            timeOutNode.gameObject.SetActive(false);
            configuration.collectiblesParent.ClearCollectibles();
        }
    }

    void OnCompletionNodeFinished(GameNode node)
    {
        onStepDone(this);
    }


    #region UI
    void ShowUI()
    {
        var missionScreen = GetResource<MissionScreen>("");
       
        // The cast uses as, so a missionData that is not ElementCountMissionScreenData reaches
        // Show as null.
        missionScreen.Show(configuration.missionData as ElementCountMissionScreenData, configuration);
        // Only active collectibles are hooked here, because includeInactive is not passed.
        var elements = configuration.collectiblesParent.GetComponentsInChildren<FollowingCollectible>();
        foreach (var element in elements)
        {
            element.onCollected += OnElementCollected;
        }
    }

    void OnElementCollected()
    {
        missionScreen.OnElementPicked(configuration.missionData as ElementCountMissionScreenData);
    }

    private void Update()
    {
        if (timerActive) {

            // The time stays in the range from 0 to courseTime, and the screen shows the ceiling.
            // For example, 4.2 seconds left shows 5 and 0.3 shows 1, so 0 appears only when time
            // is up.
            currentTime = Mathf.Clamp(currentTime - Time.deltaTime, 0, configuration.courseTime);
            missionScreen.SetCourseTimer((int)Mathf.Ceil(currentTime));

            if (currentTime <= 0)
            {
                OnCourseFinished();
            }
        }
    }
    #endregion
    public override void ResetNode(bool active = true)
    {
        // If the node was active, switching it off first runs OnDisable, which unhooks the
        // handlers and dismantles the scene before the base reset.
        gameObject.SetActive(false);
        base.ResetNode(active);
        // Both end nodes are reset inactive. The setup sequence takes the default, active = true.
        timeOutNode.ResetNode(false);
        completionNode.ResetNode(false);
        setupSequenceNode.ResetNode();
    }
}


/// <summary>
/// Course with no collectible logic. Entering courseFinishTrigger activates the completion node,
/// and the countdown reaching zero activates the time-out node.
/// </summary>
public class SimpleObstacleCourseNode : ObstacleCourseGameNode
{
    [SerializeField] private CharacterTrigger courseFinishTrigger;

    void OnEnable()
    {
        missionScreen = GetResource<MissionScreen>("");
        configuration = GetResource<MagicObstacleCourseConfiguration>("");

       
        setupSequenceNode.onStepDone += OnSetupCompleted;
        completionNode.onStepDone += OnCompletionNodeFinished;
        // Any character entering the finish trigger ends the course, because OnCourseFinished does
        // not check its two GameObject arguments.
        courseFinishTrigger.onCharacterEnter += OnCourseFinished;
        SetupScene();
    }

    void OnDisable()
    {
        setupSequenceNode.onStepDone -= OnSetupCompleted;
        completionNode.onStepDone -= OnCompletionNodeFinished;
        courseFinishTrigger.onCharacterEnter -= OnCourseFinished;
        DismantleScene();
    }

    void SetupScene()
    {
        configuration.obstaclesParent.SetActive(true);
        configuration.ToggleObjects(false);
        missionScreen.Show(configuration.missionData);
        missionScreen.simpleObstacleCourseUI.SetActive(true);

        missionScreen.simpleCountdownText.text = configuration.courseTime.ToString();
        currentTime = configuration.courseTime;
    }

    public override void DismantleScene()
    {
        configuration.obstaclesParent.SetActive(false);
        configuration.ToggleObjects(true);
        missionScreen.elementCountText.gameObject.SetActive(true);
    }

    void OnCourseTimeOut()
    {

        timerActive = false;
        timeOutNode.gameObject.SetActive(true);


    }
    void OnCompletionNodeFinished(GameNode obj)
    {
        onStepDone(this);
    }

    private void OnCourseFinished(GameObject obj, GameObject obj2)
    {
        timerActive = false;
        completionNode.gameObject.SetActive(true);
    }
    void OnSetupCompleted(GameNode obj)
    {
        timerActive = true;
        // Unlike the base node, this one switches the setup sequence off once it reports done.
        setupSequenceNode.gameObject.SetActive(false);
    }

    public override void ResetNode(bool active = true)
    {
        // With active true, the scene is set up before the node is enabled. The base ResetNode is
        // not called here.
        if (active) SetupScene();
        gameObject.SetActive(active);
        timeOutNode.ResetNode(false);
        completionNode.ResetNode(false);
        setupSequenceNode.ResetNode();
    }
    void Update()
    {
        if (timerActive)
        {
            currentTime = Mathf.Clamp(currentTime - Time.deltaTime, 0, configuration.courseTime);
            missionScreen.SetCourseTimer((int)Mathf.Ceil(currentTime), true);
            if (currentTime <= 0)
            {
                OnCourseTimeOut();
            }
        }
    }
}
