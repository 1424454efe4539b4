/*
 * Shows only the control button objects listed in a ControlsImageData asset.
 */
using UnityEngine;

public class ControlsImage : MonoBehaviour
{
    public ControlButtonsArranger buttons;

    public void SetData(ControlsImageData controlsImageData)
    {
        // Everything is hidden first, so null data leaves all buttons hidden. Listed elements with
        // no mapped object are skipped.
        buttons.ForEach((controlElements, controlElementObject) => controlElementObject.SetActive(false));
        if (null != controlsImageData)
        {
            foreach (var controlElement in controlsImageData.controlElements)
            {
                GameObject controlElementObject = buttons[controlElement];
                if (null != controlElementObject)
                {
                    controlElementObject.SetActive(true);
                }
            }
        }
    }
}
