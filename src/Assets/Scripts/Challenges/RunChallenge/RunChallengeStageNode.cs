/*
 * Runs one timed stage of the run challenge. On enable it moves the character to the spawn point,
 * spawns a fresh collectibles instance and shows the wait timer. The wait hands over to the
 * countdown, which hands over to the running stage and makes the character walk. The stage ends
 * when every collectible is taken, when the running timer expires or when the running node reports
 * done. Each of these hides the running node and raises onStepDone, and disabling destroys the
 * spawned collectibles so the next enable starts with a full set.
 */
using System;
using UnityEngine;

public class RunChallengeStageNode : GameNode
{
    public Transform spawnPoint;
    public TimerNode waitNode;
    public CountDownNode countDownNode;
    public RunningStageNode runningStageNode;
    public GameObject collectiblesPrefab;
    public Collectibles collectibles;

    void Start()
    {
        runningStageNode.onTimeout += OnStageFinished;
        runningStageNode.onStepDone += OnStageDone;
    }

    private void OnDestroy()
    {
        if (null != runningStageNode)
        {
            runningStageNode.onTimeout -= OnStageFinished;
            runningStageNode.onStepDone -= OnStageDone;
        }
    }

    /// <summary>
    /// The wait and countdown handlers live only while the stage is enabled, unlike the
    /// running-stage handlers, which are wired once in Start.
    /// </summary>
    private void OnEnable()
    {
        waitNode.onStepDone += OnWaitDone;
        countDownNode.onStepDone += OnCountDownDone;

        waitNode.gameObject.SetActive(true);

        var character = GetCharacter();
        character.transform.position = spawnPoint.position;
        character.transform.rotation = spawnPoint.rotation;

        var collectiblesGO = Instantiate(collectiblesPrefab,transform);
        collectibles = collectiblesGO.GetComponent<Collectibles>();
        collectibles.onAllCollected += OnAllCollected;

        // set total bits on timer
        var collectibleFollowing = collectibles.GetComponentsInChildren<FollowingCollectible>();
        foreach (var item in collectibleFollowing)
        {
            item.onCollected += () =>
            {
                // The text is kept as "collected / total": "2 / 5" splits into "2 " and " 5",
                // int.Parse accepts the trailing space, and the text becomes "3 / 5".
                var values = runningStageNode.totalBits.text.Split('/');
                runningStageNode.totalBits.text = (1+int.Parse(values[0]))+" /"+values[1];
            };
        }
        runningStageNode.totalBits.text = "0 / " + collectibleFollowing.Length;

    }

    private void OnDisable()
    {
        waitNode.gameObject.SetActive(false);
        countDownNode.gameObject.SetActive(false);

        waitNode.onStepDone -= OnWaitDone;
        countDownNode.onStepDone -= OnCountDownDone;

        Destroy(collectibles.gameObject);
    }

    void OnWaitDone(GameNode questNode)
    {
        waitNode.gameObject.SetActive(false);
        countDownNode.gameObject.SetActive(true);
    }

    void OnCountDownDone(GameNode questNode)
    {
        countDownNode.gameObject.SetActive(false);
        runningStageNode.gameObject.SetActive(true);
        GetCharacter().bodyController.states.Walk();
    }

    void OnAllCollected()
    {
        OnStageFinished();
    }

    void OnStageDone(GameNode questNode)
    {
        OnStageFinished();
    }

    void OnStageFinished()
    {
        runningStageNode.gameObject.SetActive(false);
        onStepDone(this);
    }

    public Action onTimeout = () => { };
}
