/*
 * Mirrors loading progress from Event_LoadedPercent events onto an image's fill amount. It is
 * registered with BaseSystem's event manager only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageLoadedPercent : MonoBehaviour, IHandles<Event_LoadedPercent>
{
    public Image loadingImage;

    public void Handle(Event_LoadedPercent args)
    {
        loadingImage.fillAmount = args.percent;
    }

    void OnEnable()
    {
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_LoadedPercent>(Handle);
    }

    void OnDisable()
    {
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_LoadedPercent>(Handle);
    }
}
