/*
 * Slides a zone notice panel in from the right while fading it in, holds it, then slides and fades
 * it back out, hiding the level UI's bits meanwhile. The sequence starts after a delay and
 * restarts whenever the level UI is shown. It is cancelled and reset whenever the level UI is
 * hidden. Finishing it unsubscribes, reports the step done and restores the bits.
 */
using DG.Tweening;
using UnityEngine;

public class ZoneEntryNoticeNode : GameNode
{
    [SerializeField] private Ease easeType = Ease.InOutBack;
    [SerializeField] private float startDelay = 1.5f;
    [SerializeField] private float inTime = 0.75f;
    [SerializeField] private float stayTime = 3.0f;
    [SerializeField] private float outTime = 0.75f;

    [SerializeField] private CanvasGroup zoneUI;

    private RectTransform rectTransform;
    private LevelUI levelUI;
    private Sequence tweenSequence;
    private Vector3 endPosition = Vector3.zero;
    private Vector3 startPosition = Vector3.zero;

    private void Awake()
    {
        levelUI = GetResource<LevelUI>("");
    }

    private void Start()
    {
        // Without a level UI the node never subscribes or starts, so the step never completes.
        if (null == levelUI)
            return;

        levelUI.OnShow += OnLevelUIShow;
        Invoke("StartTween", startDelay);
    }

    private void StartTween()
    {
        levelUI.ShowBits(false);
        zoneUI.alpha = 0;
        rectTransform = zoneUI.GetComponent<RectTransform>();
        // The authored position is the resting point; the start is 800 units to its right, where
        // the out-tween also ends.
        endPosition = startPosition = rectTransform.anchoredPosition3D;
        startPosition.x += 800;
        rectTransform.anchoredPosition3D = startPosition;
        zoneUI.gameObject.SetActive(true);

        // Each move is joined with a fade of equal duration, so both run together.
        tweenSequence = DOTween.Sequence()
            .OnComplete(OnTweenComplete)
            .Append(rectTransform.DOAnchorPos3D(endPosition, inTime).SetEase(easeType))
            .Join(zoneUI.DOFade(1, inTime))
            .AppendInterval(stayTime)
            .Append(rectTransform.DOAnchorPos3D(startPosition, outTime).SetEase(easeType))
            .Join(zoneUI.DOFade(0, outTime));
    }

    private void OnLevelUIShow(bool show)
    {
        if(!show)
        {
            CancelInvoke();
            if (null != tweenSequence)
            {
                // Rewinding restores the tweened start values, then the position is forced back to
                // the resting point so a restart reads it correctly.
                tweenSequence.Rewind(true);
                tweenSequence.Kill();
                tweenSequence = null;
                rectTransform.anchoredPosition3D = endPosition;
                zoneUI.gameObject.SetActive(false);
            }
        }
        else
        {
            Invoke("StartTween", startDelay);
        }
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    private void OnTweenComplete()
    {
        levelUI.OnShow -= OnLevelUIShow;
        onStepDone(this);
        levelUI.ShowBits(true);
        zoneUI.gameObject.SetActive(false);
    }
}
