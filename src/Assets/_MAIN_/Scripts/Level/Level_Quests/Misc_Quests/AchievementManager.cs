using UnityEngine;

public class AchievementManager : MonoBehaviour
{
}
