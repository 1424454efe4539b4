/*
 * Drives a horizontally scrolling minigame picker. Each MinigameListElement reads its data object
 * to decide whether it is locked and how many crowns its score earns. ListPivote eases its
 * RectTransform toward a target x offset every frame, and MinigamesList turns left and right input
 * into an element index that sets that target. Selecting an unlocked element hands off to the
 * parent MinigamesMenu and animates the one/two players panel in.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Cinemachine;
using I2.Loc;
using TMPro;
using UnityEngine.Rendering;

public class MinigameListElement : MonoBehaviour
{
    public Animator animator;
    public string sceneName;
    public int crowns;

    public DataObject dataObject;
    [TermsPopup()]public string nameTerm;
    [TermsPopup()]public string audioTerm;
    [TermsPopup()]public string descriptionTerm;

    public UnityEngine.UI.Image image;
    public UnityEngine.UI.Text title;

    public GameObject locked;
    public MinigameStarScoreInfo scoreInfo;

    /// <summary>
    /// Crowns come from testing thresholds from highest down, so the first one met wins: with gold
    /// 100, silver 50, bronze 20 and a score of 60, gold fails and silver gives 2.
    /// </summary>
    public void OnData()
    {
        crowns = 0;
        var data = dataObject.GetObject();
        // A missing "score" key marks the minigame as locked; crowns then stay 0 and the
        // visibility toggles below are skipped.
        var lockedList = !data.ContainsKey("score");
        if (!lockedList)
        {
            var score = MiniJSON.Json.GetInt(data, "score");
            if (scoreInfo.goldScore.score <= score) { crowns = 3; }
            else if (scoreInfo.silverScore.score <= score) { crowns = 2; }
            else if (scoreInfo.bronzeScore.score <= score) { crowns = 1; }
            locked.SetActive(lockedList);
            image.gameObject.SetActive(!lockedList);
        }
    }

    public bool IsLocked()
    {
        var data = dataObject.GetObject();
        return !data.ContainsKey("score");
    }
}

public class ListPivote : MonoBehaviour
{
    public RectTransform rectTransform;
    public float to, K,elementWidth = 600;
    public List<MinigameListElement> elements;

    /// <summary>
    /// Each frame moves a fraction K*deltaTime of the remaining gap, so motion slows near the
    /// target: a gap of 600 with K 5 and deltaTime 0.02 moves 60 units.
    /// </summary>
    void Update()
    {
        var count = to - rectTransform.localPosition.x;
        float dx = (K * count) * Time.deltaTime;
        rectTransform.localPosition += dx * Vector3.right;
    }
}

public class MinigamesList : Focusable
{
    public ListPivote pivote;
    public OneTwoPlayersMenu oneTwoPlayers;
    public int index;

    protected override void OnLeft(bool down)
    {
        if (down)
        {
            Move(-1);
        }
    }

    protected override void OnRight(bool down)
    {
        if (down)
        {
            Move(1);
        }
    }

    /// <summary>
    /// Clamping means a press past either end changes nothing. The target is negative because later
    /// elements sit further right, so index 2 with width 600 gives -1200.
    /// </summary>
    void Move(int direction)
    {
        index = Mathf.Clamp(index + direction, 0, pivote.elements.Count - 1);
        pivote.to = -index * pivote.elementWidth;
    }

    protected override void OnSelect(bool down)
    {
        // Locked elements ignore select, so the players panel never opens for them.
        if (down && !pivote.elements[index].IsLocked())
        {
            GetComponentInParent<MinigamesMenu>().SetMinigameSelectedInfo();
            Blur();
            oneTwoPlayers.GetComponent<Animator>().SetBool("in", true);
        }
    }

    protected override void OnBack(bool down)
    {
        if (down)
        {
            GetComponentInParent<MinigamesMenu>().Back();
        }
    }
}
