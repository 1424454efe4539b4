/*
 * Shows or hides the road object from camera-visibility reports, and stores the upper, middle and
 * lower piece objects with their numbers for later reading. While enabled, onVisible from either
 * trigger shows the road, and onInvisible from the end trigger hides it. OnDisable removes the
 * same handlers. Every enable shows the road first, whatever the triggers report.
 */
using UnityEngine;

public class RoadUnion : MonoBehaviour
{
    public Transform unionStartTransform;
    public Transform unionEndTransform;

    public DetectWhenOnCamera unionEndDetectWhenOnCameraTrigger;
    public DetectWhenOnCamera unionStartDetectWhenOnCameraTrigger;

    public GameObject road;
    public bool userDetectWhenOnCamera = true;

    private GameObject roadUpper;
    private GameObject roadMid;
    private GameObject roadLower;

    private int upNum;
    private int midNum;
    private int lowNum;

    /// <summary>
    /// Passing false shows the road immediately, because HideRoad then ignores later onInvisible
    /// reports. Passing true hides nothing now; the road waits for the next onInvisible.
    /// </summary>
    public void ChangeDetectWhenOnCamera(bool detect)
    {
        userDetectWhenOnCamera = detect;
        if (!detect)
        {
            ShowRoad();
        }
    }

    private void ShowRoad()
    {
        road.SetActive(true);
    }

    /// <summary>
    /// Both triggers can show the road, but only the end trigger's onInvisible reaches here. The
    /// road therefore stays up until its end leaves the camera.
    /// </summary>
    private void HideRoad()
    {
        if (userDetectWhenOnCamera)
        {
            road.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (unionStartDetectWhenOnCameraTrigger != null)
        {
            unionStartDetectWhenOnCameraTrigger.onVisible += ShowRoad;
        }

        if (unionEndDetectWhenOnCameraTrigger != null)
        {
            unionEndDetectWhenOnCameraTrigger.onVisible += ShowRoad;
            unionEndDetectWhenOnCameraTrigger.onInvisible += HideRoad;
        }

        ShowRoad();
    }

    private void OnDisable()
    {
        if (unionStartDetectWhenOnCameraTrigger != null)
        {
            unionStartDetectWhenOnCameraTrigger.onVisible -= ShowRoad;
        }

        if (unionEndDetectWhenOnCameraTrigger != null)
        {
            unionEndDetectWhenOnCameraTrigger.onVisible -= ShowRoad;
            unionEndDetectWhenOnCameraTrigger.onInvisible -= HideRoad;
        }
    }

    /// <summary>
    /// The values are only stored; the getters below hand them back unchanged, and no change is
    /// made to the road here.
    /// </summary>
    public void SetPieces(GameObject up, int upN, GameObject mid, int midN, GameObject low, int lowN)
    {
        roadUpper = up;
        roadMid = mid;
        roadLower = low;

        upNum = upN;
        midNum = midN;
        lowNum = lowN;
    }

    public GameObject GetUpper()
    {
        return roadUpper;
    }

    public GameObject GetMid()
    {
        return roadMid;
    }

    public GameObject GetLower()
    {
        return roadLower;
    }

    public int GetUpperN() { return upNum; }
    public int GetMidN() { return midNum; }
    public int GetLowerN() { return lowNum; }
}
