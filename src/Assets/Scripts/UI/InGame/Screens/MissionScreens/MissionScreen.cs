/*
 * Runs the in-game mission HUD. Each Show overload activates one panel (pick-elements silhouettes,
 * a clue counter, or an obstacle course counter with a countdown), hides the others, and opens the
 * main animator. Show(MissionScreenData) dispatches by runtime type to the pick-elements and clue
 * overloads, while the course overload needs its configuration passed separately. The
 * OnElementPicked overloads update the matching panel. For picked elements, an icon is flown from
 * the world pickup point to its slot by worldToGUIAnimationNode, which this screen hides again
 * when its step finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MissionScreen : MonoBehaviour
{
    public Animator animator;

    public Animator pickElementsAnimator;
    public Transform[] pickElementsPivotes;

    public Image avatarImage;

    public Animator cluesAnimator;
    public TextMeshProUGUI cluesCount;
    public TextMeshProUGUI cluesAmount;

    public GameObject obstacleCourseUI;
    public Animator countdownAnimator;
    public Animator elementAnimator;
    public TextMeshProUGUI countdownText;
    public TextMeshProUGUI elementCountText;

    public GameObject simpleObstacleCourseUI;
    public Animator simpleCountdownAnimator;
    public TextMeshProUGUI simpleCountdownText;

    public Transform middlePivot;

    public WorldToGUIAnimationNode worldToGUIAnimationNode;

    void OnEnable()
    {
        // The subscription is tied to enable and disable, so the flight animation is hidden only
        // while this screen is active.
        worldToGUIAnimationNode.onStepDone += OnWorldToGuiDone;
    }

    void OnDisable()
    {
        worldToGUIAnimationNode.onStepDone -= OnWorldToGuiDone;
    }

    public void Clear(int index)
    {
        // Indices outside the pivot array are ignored.
        if (0 <= index && index < pickElementsPivotes.Length)
        {
            // Destroy takes effect at the end of the frame, so the children can be removed while
            // iterating over them.
            foreach (Transform pivot in pickElementsPivotes[index])
            {
                Destroy(pivot.gameObject);
            }
        }
    }

    public void ClearAll()
    {
        foreach (Transform pivotRoot in pickElementsPivotes)
        {
            foreach (Transform pivot in pivotRoot)
            {
                Destroy(pivot.gameObject);
            }
        }
    }

    internal void Show()
    {
        animator.SetBool("in", true);
    }

    internal void Show(MissionScreenData missionData)
    {
        // Any other subtype, including ElementCountMissionScreenData, does nothing here; it must
        // use the overload that takes a course configuration.
        if (missionData is PickElementsMissionScreenData)
        {
            Show((PickElementsMissionScreenData)missionData);
        }
        else if (missionData is CluesMissionScreenData)
        {
            Show((CluesMissionScreenData)missionData);
        }
    }

    internal void SetAvatar(MissionAvatarImage avatar)
    {
        // Unity's implicit bool check skips the update when either reference is missing or
        // destroyed.
        if (avatarImage && avatar)
        {
            avatarImage.sprite = avatar.image;
        }
    }

    internal void Show(PickElementsMissionScreenData missionData)
    {
        if (missionData == null)
        {
            return;
        }

        cluesAnimator.gameObject.SetActive(false);
        pickElementsAnimator.gameObject.SetActive(true);

        obstacleCourseUI.gameObject.SetActive(false);
        simpleObstacleCourseUI.gameObject.SetActive(false);

        // Clears an allItems trigger left over from a previous mission that the animator hasn't
        // consumed yet.
        pickElementsAnimator.ResetTrigger("allItems");

        animator.SetBool("in", true);

        ClearAll();

        // There is one silhouette per data entry, in order. Entries beyond the number of pivots
        // are skipped.
        for (int i = 0; i < missionData.pickElementsData.Length; i++)
        {
            if (i < pickElementsPivotes.Length)
            {
                PickElementData data = missionData.pickElementsData[i];
                Transform pivot = pickElementsPivotes[i];
                Instantiate(data.siloutePrefab, pivot);
            }
        }

        if (avatarImage && missionData.avatarImage)
        {
            avatarImage.sprite = missionData.avatarImage.image;
        }
    }

    internal void SetCourseTimer(int v, bool simple = false)
    {
        if (!simple)
        {
            countdownText.text = v.ToString();
        }
        else
        {
            simpleCountdownText.text = v.ToString();
        }
    }

    internal void Show(CluesMissionScreenData missionData)
    {
        if (missionData == null)
        {
            return;
        }

        pickElementsAnimator.gameObject.SetActive(false);
        cluesAnimator.gameObject.SetActive(true);

        obstacleCourseUI.gameObject.SetActive(false);
        simpleObstacleCourseUI.gameObject.SetActive(false);

        // For a three-clue mission the labels start as "0" and "/3".
        cluesAmount.text = string.Format("/{0}", missionData.cluesAmount);
        cluesCount.text = "0";
        animator.SetBool("in", true);
    }

    internal void Show(ElementCountMissionScreenData missionData, MagicObstacleCourseConfiguration config)
    {
        if (missionData == null)
        {
            return;
        }

        pickElementsAnimator.gameObject.SetActive(false);
        cluesAnimator.gameObject.SetActive(false);

        obstacleCourseUI.gameObject.SetActive(true);
        simpleObstacleCourseUI.gameObject.SetActive(false);

        // The label starts as "0/N", and later picks update that same text directly.
        elementCountText.text = string.Format("0/{0}", config.courseCollectiblesAmount);
        countdownText.text = config.courseTime.ToString();

        animator.SetBool("in", true);
    }

    public void OnElementPicked(PickElementsMissionScreenData missionScreenData, int index, Transform source)
    {
        if (missionScreenData == null)
        {
            return;
        }

        // The index must be valid for both pickElementsPivotes and pickElementsData; unlike in
        // Clear, it isn't checked here.
        Transform pivot = pickElementsPivotes[index];
        GameObject instance = Instantiate(missionScreenData.pickElementsData[index].iconPrefab, pivot);

        worldToGUIAnimationNode.Show(source, pivot, instance.transform);

        // The icon starts at the pickup's world position, the start point of the flight to its
        // pivot.
        instance.transform.position = source.position;
    }

    public void OnElementPicked(CluesMissionScreenData missionScreenData, int count)
    {
        if (missionScreenData == null)
        {
            return;
        }
        
        cluesCount.text = count.ToString();
        cluesAnimator.SetTrigger("clue");
        // For example, with an amount of 3, the third clue sets finished.
        if (count >= missionScreenData.cluesAmount)
        {
            cluesAnimator.SetBool("finished", true);
        }
    }

    public void OnElementPicked(ElementCountMissionScreenData missionData)
    {
        // The count is stored only in the label. "2/5" becomes "3/5", so the text must keep the
        // form "n/m" that Show writes, or the parse fails.
        string[] count = elementCountText.text.Split('/');
        elementCountText.text = string.Format("{0}/{1}", (1 + int.Parse(count[0])), count[1]);
        elementAnimator.SetTrigger("pulsate");
    }

    private void OnWorldToGuiDone(GameNode node)
    {
        // Hides the flight node as soon as it reports that its step is done.
        worldToGUIAnimationNode.Hide();
    }

    internal void Hide()
    {
        animator.SetBool("in", false);
    }

    internal void AllItemsCollected()
    {
        pickElementsAnimator.SetTrigger("allItems");
    }
}
