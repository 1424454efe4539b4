/*
 * Holds the scalable button transform and the back circle pivot transform of a large button.
 */
using UnityEngine;

public class LargeButton : MonoBehaviour
{
    public Transform scalableButton;
    public Transform backCirclePivote;
}
