using Fenmetro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grants the rollers reward. It saves a "rollers" flag as true in the scores data and spawns a
/// rollers UI object in the rewards pivot. After a delay, that object is flown to the level UI's
/// rollers slot. Arrival shows the slot and destroys the temporary object. With holdFlow off the
/// reward node ends at once; with it on, the node ends when the flight finishes.
/// </summary>
public class RollersReward : MonoBehaviour, IReward
{
    [SerializeField]
    private float timeToStartAnimation = 2;
    [SerializeField]
    private float animationDuration = 1;
    [SerializeField]
    private GameObject rollersUIPrefab;
    [SerializeField]
    private AnimationCurve animationCurve;
    [SerializeField]
    private bool holdFlow;

    private LevelUI levelUI;
    private RewardNode rewardNode;
    private GameObject UIObject;
    private WaitForSeconds waitForInAnimation;

    public void GetReward(RewardNode node)
    {
        rewardNode = node;
        levelUI = node.GetResource<LevelUI>();
        var extrasCanvas = node.GetResource<QuestExtrasCanvas>();
        UIObject = Instantiate(rollersUIPrefab, extrasCanvas.rewardsPivot);
        waitForInAnimation = new WaitForSeconds(timeToStartAnimation);

        StartCoroutine(MoveToRollersUI());

        DataObject dataObject = node.GetResource<DataObject>("ScoresDataObject");
        Dictionary<string, System.Object> data = dataObject.GetObject();

        // Adds the key on first grant and overwrites it afterwards, so a repeat grant leaves a
        // single true entry.
        if (!data.ContainsKey("rollers"))
        {
            data.Add("rollers", true);
        }
        else
        {
            data["rollers"] = true;
        }

        dataObject.Save();

        // Without holdFlow the flow moves on while the flight is still playing.
        if (!holdFlow)
        {
            rewardNode.End();
        }
    }

    private IEnumerator MoveToRollersUI()
    {
        yield return waitForInAnimation;

        UIObject.GetComponent<Animator>().SetTrigger("out");
        Vector3 destination = levelUI.rollersUI.transform.position;
        Vector3 start = UIObject.transform.position;

        float t = 0f;
        float evaluateValue = 0f;

        // The loop stops only once the curve's output reaches 1. With a duration of 2, a time of 1
        // feeds 0.5 to the curve, and the curve's value is the lerp fraction.
        while (evaluateValue < 1f)
        {
            evaluateValue = t / animationDuration;
            evaluateValue = animationCurve.Evaluate(evaluateValue);
            UIObject.transform.position = Vector3.Lerp(start, destination, evaluateValue);
            t += Time.deltaTime;
            yield return null;
        }

        OnAnimationDone();
    }

    private void OnAnimationDone()
    {
        levelUI.rollersUI.gameObject.SetActive(true);
        Destroy(UIObject);

        if (holdFlow)
        {
            rewardNode.End();
        }
    }
}
