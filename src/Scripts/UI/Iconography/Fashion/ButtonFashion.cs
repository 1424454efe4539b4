/*
 * Links a fashion button's character model, icon image and background rects; Signal repivots and
 * resizes those rects for large signals.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonFashion : MonoBehaviour
{
    public CharacterModel model;
    public Image iconImage;
    public RectTransform[] backgroundImages;
}
