/*
 * Holds star objects plus total and average text fields for the single-player score UI.
 */
using UnityEngine;
using TMPro;

public class SinglePlayerFashionInfo : MonoBehaviour
{
    public GameObject[] stars;
    public TextMeshProUGUI totals;
    public TextMeshProUGUI avg;
}
