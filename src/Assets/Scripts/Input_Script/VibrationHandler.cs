using UnityEngine;

public class VibrationHandler : MonoBehaviour
{
}
