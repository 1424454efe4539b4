/*
 * Maps each speaker title to one image object and shows only the object for the title given.
 */
using UnityEngine;
using Fenmetro;

[System.Serializable]
public class SetShotImagesGroupArranger : EnumArranger<SpeakerTitle, GameObject>
{ }


public class SetShotImagesGroup : MonoBehaviour
{
    public SetShotImagesGroupArranger setShotImagesGroupArranger;

    public void Show(SpeakerTitle speakerTitle)
    {
        // Every mapped object is hidden first, so exactly one stays visible afterwards.
        setShotImagesGroupArranger.ForEach((imageObject) => {
            imageObject.SetActive(false);   
        });
        setShotImagesGroupArranger[speakerTitle].SetActive(true);
    }
}
