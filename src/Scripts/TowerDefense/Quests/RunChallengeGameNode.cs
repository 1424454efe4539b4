/*
 * Runs a run challenge as a chain of child nodes switched by activation. It fades in, runs an
 * interaction, runs the stage, waits on a timer, then fades out with the character put back at its
 * start pose. After that it shows either timeout messages with retry or quit options, or a
 * completion message followed by a reward prefab. Start wires the handlers once, OnEnable starts
 * the flow each time the node is enabled, and OnDestroy unhooks them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class RunChallengeGameNode : GameNode
{
	public FullScreenTransition fullScreenTransitionIn;
    public VideoPlayer videoPlayer;
    public InteractionQuestNode interactionQuestNode;
    public RunChallengeStageNode runChallengeStageNode;
	public TimerNode waitNode;
    public FullScreenTransition fullScreenTransitionOut;
	public MessageSequenceQuestNode timeoutSequenceQuestNode;
    public MessageOptionsQuestNode messageOptionsQuestNode;
    public MessageSequenceQuestNode messageSequenceQuestNode;
    public MessageSequenceQuestNode stageCompletedSequenceQuestNode;

    public GameObject bitsPrefab;
    public Transform bitsPosition;
    public System.Action onFadeIn = () => { };

    Vector3 startPosition;
    Vector3 startForward;

    // Start is called before the first frame update
    void Start()
    {
        // The video file is loaded from the StreamingAssets folder.
        videoPlayer.url = Application.streamingAssetsPath + "/" + "MagicBitsVideo.mp4";

        interactionQuestNode.onStepDone += OnTransitionInteraction;
    	runChallengeStageNode.onStepDone += OnStageDone;
        waitNode.onStepDone += OnWaitDone;
		timeoutSequenceQuestNode.onStepDone += OnTimeoutSequencesDone;
        messageOptionsQuestNode.onOptionSelected += OnTimeoutOptionSelected;
        messageSequenceQuestNode.onStepDone += OnTryAgainSelected;
        stageCompletedSequenceQuestNode.onStepDone += OnStageComplete;
	}

	/// <summary>
	/// Referenced nodes may already be destroyed here, and Unity's overloaded comparison treats
	/// them as null.
	/// </summary>
	void OnDestroy()
	{
		if (null != interactionQuestNode) interactionQuestNode.onStepDone -= OnTransitionInteraction;
		if (null != runChallengeStageNode) runChallengeStageNode.onStepDone -= OnStageDone;
        if (null != waitNode) waitNode.onStepDone -= OnWaitDone;
		if (null != timeoutSequenceQuestNode) timeoutSequenceQuestNode.onStepDone -= OnTimeoutSequencesDone;
		if (null != messageOptionsQuestNode) messageOptionsQuestNode.onOptionSelected -= OnTimeoutOptionSelected;
		if (null != messageSequenceQuestNode) messageSequenceQuestNode.onStepDone -= OnTryAgainSelected;
        if (null != stageCompletedSequenceQuestNode) stageCompletedSequenceQuestNode.onStepDone -= OnStageComplete;
	}

    void OnEnable()
    {
		StartQuest();
    }

    /// <summary>
    /// The start pose is recorded here. On a retry the character has already been moved back to it,
    /// so the same pose is recorded again.
    /// </summary>
    void StartQuest()
    {
        fullScreenTransitionIn.FadeIn(OnStartingFadeIn);

        MLPCharacter mlp = GetCharacter();
        startPosition = mlp.transform.position;
        startForward = mlp.transform.forward;
    }

    void OnStartingFadeIn()
    {
        onFadeIn();
        interactionQuestNode.gameObject.SetActive(true);
    }

    void OnTransitionInteraction(GameNode quest)
    {
        interactionQuestNode.gameObject.SetActive(false);
        runChallengeStageNode.gameObject.SetActive(true);
        fullScreenTransitionIn.FadeOut(OnStartingFadeOut, false);
    }

    void OnStartingFadeOut()
    {
        
    }

    void OnStageDone(GameNode quest) 
    {
      	// StartTask is passed to the character's Wait state, so the timer starts only when that
      	// state calls it.
      	GetCharacter().bodyController.states.Wait(StartTask);
    }

    void StartTask()
    {
        waitNode.gameObject.SetActive(true);
    }

    void OnWaitDone(GameNode quest)
    {
        waitNode.gameObject.SetActive(false);
        fullScreenTransitionOut.FadeIn(OnStageDoneFadeIn);
    }

    void OnStageDoneFadeIn()
    {
        Component mlp = GetCharacter();
        mlp.transform.position = startPosition;
        mlp.transform.forward = startForward;
        StartCoroutine(CoAppear());
    }

    /// <summary>
    /// The two-second pause happens behind the faded screen. The stage's remaining collectible
    /// total then chooses the branch: 3 left leads to the timeout messages, and 0 leads to
    /// completion.
    /// </summary>
    IEnumerator CoAppear()
    {
        yield return new WaitForSeconds(2);

		int amount = runChallengeStageNode.collectibles.total;

        runChallengeStageNode.gameObject.SetActive(false);

		if (0 < amount)
        {
			timeoutSequenceQuestNode.gameObject.SetActive(true);
        }
		else
        {
			stageCompletedSequenceQuestNode.gameObject.SetActive(true);
        }

		fullScreenTransitionOut.FadeOut();
    }

	void OnTimeoutSequencesDone(GameNode quest)
    {
		timeoutSequenceQuestNode.gameObject.SetActive(false);
		messageOptionsQuestNode.gameObject.SetActive(true);
    }

    /// <summary>
    /// Option 0 leads through the try-again messages back to StartQuest, and option 1 ends this
    /// node. Any other value only hides the options.
    /// </summary>
    void OnTimeoutOptionSelected(int option)
    {
		messageOptionsQuestNode.gameObject.SetActive(false);

        switch (option)
        {
            case 0:
                messageSequenceQuestNode.gameObject.SetActive(true);
                break;
            case 1:
                GetCharacter().bodyController.states.Walk();
                onStepDone(this);
                break;
        }
    }

    void OnTryAgainSelected(GameNode quest)
    {
		messageSequenceQuestNode.gameObject.SetActive(false);
        StartQuest();
    }

    void OnStageComplete(GameNode quest)
    {
        stageCompletedSequenceQuestNode.gameObject.SetActive(false);

        // The reward is spawned at bitsPosition's pose, and each Collectible in it reports to the
        // level UI when collected.
        GameObject bits = Instantiate(bitsPrefab);
        bits.transform.position = bitsPosition.position;
        bits.transform.rotation = bitsPosition.rotation;

        Collectible[] bitsCollectibles = bits.GetComponentsInChildren<Collectible>();

		foreach (Collectible c in bitsCollectibles)
            c.onCollected += LevelUI.instance.OnCollected;

        GetCharacter().bodyController.states.Walk();

		onStepDone(this);
    }
}
