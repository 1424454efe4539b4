/*
 * A single note in the fashion show. Initialize sets its path, speed, action and visible icon, and
 * afterwards it shows one of three child states: traveling, right or wrong. Traveling reports a
 * timeout or the end of a large signal; Signal turns these into the wrong state or deactivation
 * and forwards them through onTimedOut and onLargeDone. The model's OnExit event, and Exiting when
 * its animation ends, hide the object and destroy it after one second.
 */
using UnityEngine;

[System.Serializable]
public class IconPair
{
    public MLPAction action;
    public GameObject icon;
}

public class Signal : MonoBehaviour
{
    public System.Action<Signal> onTimedOut = a => { };
    public System.Action<Signal> onLargeDone = a => { };
    public MLPAction action;
    public Traveling traveling;
    public Exiting wronging;
    public Exiting righting;
    public ButtonFashion buttonFashion;
    public LargeButton largeButton;
    [SerializeField] IconPair[] pairs;
    public Vector3 initialPosition;
    public Vector3 finalPosition;
    public float maxSpeed;
    public bool hit;
    public GameObject circleBackground;
    public Vector3 velocity;
    public CanvasGroup canvasGroup;
    internal SignalLauncher signalLauncher;
    public AudioSource source;

    /// <summary>
    /// Subscriptions follow enable and disable, so a signal that is enabled again does not stack
    /// duplicate handlers.
    /// </summary>
    void OnEnable()
    {
        traveling.onTimedOut += OnTimedOut;
        traveling.onLargeDone += OnLargeDone;
        buttonFashion.model.RegisterEvent("OnExit", OnExit);
    }

    void OnDisable()
    {
        traveling.onTimedOut -= OnTimedOut;
        traveling.onLargeDone -= OnLargeDone;
        buttonFashion.model.UnregisterEvent("OnExit", OnExit);
    }

    public void OnExit()
    {
        gameObject.SetActive(false);
        Destroy(gameObject, 1);
    }

    public void OnLargeDone()
    {
        gameObject.SetActive(false);
        onLargeDone(this);
    }

    void OnTimedOut()
    {
        OnWrong();
        onTimedOut(this);
    }

    public void OnWrong()
    {
        traveling.gameObject.SetActive(false);
        wronging.gameObject.SetActive(true);
    }

    public void OnRight()
    {
        traveling.gameObject.SetActive(false);
        righting.gameObject.SetActive(true);
    }

    /// <summary>
    /// velocity points from initialPosition to finalPosition at the given speed; if the two
    /// positions match, normalized gives zero and the velocity is zero.
    /// </summary>
    public void Initialize(SignalLauncher signalLauncher, Vector3 initialPosition, Vector3 finalPosition, Vector3 hitAreaPosition, float speed, MLPAction action)
    {
        this.initialPosition = initialPosition;
        this.finalPosition = finalPosition;
        Vector3 direction = (this.finalPosition - this.initialPosition).normalized;
        maxSpeed = speed;
        velocity = speed * direction;
        this.action = action;
        this.signalLauncher = signalLauncher;

        // Only the icon whose action matches is shown, and every other icon is hidden.
        foreach (IconPair icon in pairs)
        {
            icon.icon.SetActive(action == icon.action);
        }

        // For large signals the background rects get pivot x 1 when moving toward larger x and 0
        // otherwise; their width is 850 when lifetimeIndex is above 0, and 1000 otherwise.
        if (MLPAction.ANY == action)
        {
            float x = 0 > (this.finalPosition.x - this.initialPosition.x) ? 0 : 1;
            float y = 0.5f;

            foreach (RectTransform backgroundImage in buttonFashion.backgroundImages)
            {
                SetPivot(backgroundImage, new Vector2(x, y));
                float width = 0 < signalLauncher.lifetimeIndex ? 850 : 1000;
                backgroundImage.sizeDelta = new Vector2(width, backgroundImage.sizeDelta.y);
            }
        }

        traveling.gameObject.SetActive(true);
        wronging.gameObject.SetActive(false);
        righting.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the pivot without moving the rect, by shifting localPosition by the pivot change times
    /// the rect size. Example: a 100 by 50 rect moving from pivot (0.5, 0.5) to (1, 0.5) gives a
    /// delta of (-0.5, 0), so localPosition x rises by 50.
    /// </summary>
    public static void SetPivot(RectTransform rectTransform, Vector2 pivot)
    {
        Vector2 size = rectTransform.rect.size;
        Vector2 deltaPivot = rectTransform.pivot - pivot;
        Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
        rectTransform.pivot = pivot;
        rectTransform.localPosition -= deltaPosition;
    }
}
