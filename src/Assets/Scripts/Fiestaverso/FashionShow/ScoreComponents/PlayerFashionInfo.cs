/*
 * Holds UI references for one player's score panel: tries, hits and accuracy texts, each with a
 * star object, plus a player image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerFashionInfo : MonoBehaviour
{
    //Try
    public TextMeshProUGUI tries;
    public GameObject triesStar;
    //Hit
    public TextMeshProUGUI hits;
    public GameObject hitsStar;
    //accuracy
    public TextMeshProUGUI accuracy;
    public GameObject accuracyStar;
    public Image playerImage;
}
