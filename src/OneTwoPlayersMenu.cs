/*
 * Panel for choosing one or two players; when its entry animation finishes it focuses its
 * selectables and reselects the current one.
 */
using UnityEngine;
using Cinemachine;
using I2.Loc;

public class OneTwoPlayersMenu : MonoBehaviour
{
    public Selectables selectables;
    public void SetMinigameInfo(Sprite sprite, string title)
    {
    }
    public void OnAnimationIn()
    {
        selectables.Focus();
        selectables.SetSelection(selectables.current);
    }
    public void OnAnimationOut()
    {
    }
}
