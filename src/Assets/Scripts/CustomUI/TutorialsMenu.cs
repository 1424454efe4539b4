/*
 * Plays configured tutorial steps in sequence. Each step sets a title, description, video,
 * character figure and controller animation; the sequence then waits the step's time and moves on.
 * It loops from a set step or stays on the last one. PlayTutorialSteps handles timing and IEShow
 * shows one step, fading the video area in once playback runs. Showing the screen starts tutorial
 * 0; ShowTutorial stops running coroutines before switching.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Fenmetro;
using MiniJSON;
using TMPro;
using UnityEngine;

[System.Serializable]
public class TutorialStep
{
    public string videoURL = "C:/Projects/MLP/Assets/StreamingAssets/Tutorials/RunnerTutorial.mp4";
    public float timeAnimation;
    [TermsPopup()]
    public string titleTerm;
    [TermsPopup()]
    public string descriptionTerm;

    [TermsPopup()]
    public string audioTerm;

    /// <summary>
    /// Index into sunnyList of the figure shown for this step.
    /// </summary>
    public int nSunny;

    /// <summary>
    /// Written as an integer to the Control parameter of the current platform's animator.
    /// </summary>
    public TutorialControlEnum controlsAnimation;

    public PlatformStringHolder platformVideoURL;
    
    [System.Serializable]
    public struct PlatformStringHolder 
    {
        public string Switch;
        public string PS4;
        public string XBOX;
        public string PC;
        public string PS5;
    }
}

[CreateAssetMenu(menuName = "MLP/TutorialScreenConfig")]
public class TutorialScreenConfig : ScriptableObject
{
    public bool loop;
    /// <summary>
    /// Step index the sequence restarts from when loop is set and the last step has played.
    /// </summary>
    public int loopNStart;
    public List<TutorialStep> tuturialSteps = new List<TutorialStep>();
}


public class TutorialsMenu : MenuScreen
{
    #region variables
    [SerializeField] CanvasGroup canvasGroupVideoReady;

    [SerializeField] List<TutorialScreenConfig> tutorialConfigs;
    public Localize title;
    public Localize description;
    public Localize localizedAudio;
    [SerializeField] PlatformTypeSpriteAssetArranger spriteAssets;
    [SerializeField] AudioSource audioSource;
    [SerializeField] UnityEngine.Video.VideoPlayer videoPlayer;
    [SerializeField] GameObjectPlatformHandler gameObjectPlatformHandler;
    [SerializeField] List<GameObject> sunnyList;
    
    //Tutorial variables
    int actualTutorial;
    TutorialStep tutorialStep;
    TMP_SpriteAsset spriteAsset;
    TutorialScreenConfig tutorialScreenConfig;
    #endregion

    #region MonoBehaviours
    void OnEnable() {
        gameObjectPlatformHandler.onSwitchControlChanged += RefreshAnimator;
    }
    

    void OnDisable() {
        gameObjectPlatformHandler.onSwitchControlChanged -= RefreshAnimator;
    }
    #endregion

    #region Backup
    protected override void OnBack(bool down) {
        if (down) {
            Back();
        }
    }

    public override void Show(bool show) {
        // The video area starts hidden and fades in again once the new step's video plays.
        canvasGroupVideoReady.alpha = 0;

        base.Show(show);
        
        if (show){
            StartCoroutine(PlayTutorialSteps(0,0));
        }
        
    }
    #endregion

    #region Tutorials
    public void Show(int numTutorial, int nStep)
    {
        StartCoroutine(IEShow(numTutorial, nStep));
    }

    IEnumerator IEShow(int numTutorial, int nStep) {
        actualTutorial = numTutorial;
        tutorialStep = tutorialConfigs[numTutorial].tuturialSteps[nStep];


        if(!animator.GetBool("in")) 
            animator.SetBool("in", true);

        if(null != title) {
            if(!string.IsNullOrEmpty(tutorialStep.titleTerm) && tutorialStep.titleTerm != "-") {
                title.gameObject.SetActive(true);
                title.SetTerm(tutorialStep.titleTerm);
            } else {
                title.gameObject.SetActive(false);
            }
        }           

        spriteAsset = spriteAssets[PlatformType.def];
        description.GetComponent<TextMeshProUGUI>().spriteAsset = spriteAsset;
        description.SetTerm(tutorialStep.descriptionTerm);

        var videoURL = Application.streamingAssetsPath +"/"+ tutorialStep.videoURL;
        // The URL is replaced and restarted only when it differs, so steps sharing a video keep
        // playing without a restart.
        if (videoPlayer.url != videoURL)
        {
            videoPlayer.url = videoURL;
            videoPlayer.Play();
        }

        foreach (GameObject item in sunnyList)
        {
            item.SetActive(false);
        }
        // All figures are hidden, then the one at nSunny is shown, so nSunny must be a valid index
        // into sunnyList.
        sunnyList[tutorialStep.nSunny].SetActive(true);
        RefreshAnimator();

        //wait for ready video
        while (canvasGroupVideoReady.alpha < 1 || !videoPlayer.isPlaying)
        {
            if (videoPlayer.url != videoURL && !videoPlayer.isPlaying)
            {
                canvasGroupVideoReady.alpha = 0f;
                yield return null;
            }  
            else
            {
                // Alpha rises by frame time, taking about one second from 0 to 1; it is held at 0
                // while the player holds another URL and is not playing.
                canvasGroupVideoReady.alpha += Time.deltaTime;
                canvasGroupVideoReady.alpha = Mathf.Clamp01(canvasGroupVideoReady.alpha);
                yield return null;
            }
        }

        // Audio starts only when the term changes, so a step that repeats the previous audio term
        // does not replay it.
        if(localizedAudio.Term != tutorialStep.audioTerm) {
            localizedAudio.SetTerm(tutorialStep.audioTerm);
            audioSource.Play();
        }
    }

    public void RefreshAnimator() {
        gameObjectPlatformHandler.GetCurrent().GetComponent<Animator>().SetInteger("Control", (int)tutorialStep.controlsAnimation);
        Debug.Log("Animator set on:  " + ((int)tutorialStep.controlsAnimation).ToString());
    }

    IEnumerator PlayTutorialSteps(int numTutorial, int nStep) {
        tutorialScreenConfig = tutorialConfigs[numTutorial];

        var nStepToPlay = nStep;
        // An index past the end goes to loopNStart when looping and otherwise stays on the last
        // step; with 5 steps, index 5 becomes loopNStart or 4.
        if(nStepToPlay > tutorialScreenConfig.tuturialSteps.Count - 1)
        {
            if(tutorialScreenConfig.loop)
            {
                nStepToPlay = tutorialScreenConfig.loopNStart;
            }
            else
            {
                nStepToPlay = tutorialScreenConfig.tuturialSteps.Count - 1;
            }
        }

        tutorialStep = tutorialScreenConfig.tuturialSteps[nStepToPlay];

        Show(numTutorial, nStepToPlay);
        // Show starts IEShow as its own coroutine, so this wait counts from the start of the step,
        // not from when its video is ready.
        yield return new WaitForSeconds(tutorialStep.timeAnimation);

        // Without loop, the chain ends after the last step, which stays on screen.
        if(nStepToPlay+1 <= tutorialScreenConfig.tuturialSteps.Count-1  || tutorialScreenConfig.loop)
            StartCoroutine(PlayTutorialSteps(numTutorial, nStepToPlay+1));
    }

    public void ShowTutorial(int nTutorial) {
        // Out-of-range numbers are ignored, so PreviousTutorial and NextTutorial stop at the ends
        // of the list instead of wrapping.
        if(tutorialConfigs.Count-1 >= nTutorial && nTutorial >= 0)
        {
             StopAllCoroutines();
            StartCoroutine(PlayTutorialSteps(nTutorial, 0));
        }
    }

    public void PreviousTutorial() {
        ShowTutorial(actualTutorial-1);
    }

    public void NextTutorial() {
        ShowTutorial(actualTutorial+1);
    }

    #endregion

    #region Animations
    public override void Back()
    {
        base.Back();
        StopAllCoroutines();
        animator.SetBool("in", false);
        videoPlayer.Stop();
    }

    public override void OnAnimationIn()
    {
        base.OnAnimationIn();
    }

    public override void OnAnimationOut()
    {
        base.OnAnimationOut();
        audioSource.Stop();
    }
    #endregion
}
