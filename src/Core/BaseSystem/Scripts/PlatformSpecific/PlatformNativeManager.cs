/*
 * Shows or hides a controller-disconnected canvas in answer to two event-manager events, and hands
 * out the platform-specific native-functions object. Awake registers both handlers with the shared
 * BaseSystem's event manager and OnDestroy unregisters them. GetPlatformNativeFunctions picks and
 * activates the native-functions object the first time it is asked if OnEnable has not already
 * done so.
 */
using UnityEngine;
using Fenmetro;


public class PlatformNativeManager : MonoBehaviour, IHandles<Event_ShowCanvasControllerDisconnected>, IHandles<Event_HideCanvasControllerDisconnected>
{
    public BaseSystem baseSystem;
    public PlatformTypeFunctionsArranger activeInPlatforms;
    private PlatformNativeFunctions platformNativeFunctions;
    private void Awake()
    {
        // Registration happens in Awake, so the canvas can react to events even while this
        // component is disabled.
        baseSystem = NonPersistentSingleton<BaseSystem>.Get();
        baseSystem.eventManager.Register<Event_ShowCanvasControllerDisconnected>(this.Handle);
        baseSystem.eventManager.Register<Event_HideCanvasControllerDisconnected>(this.Handle);
    }
    private void Start()
    {

    }

    void OnEnable()
    {
        EnableCorrectObject();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public PlatformNativeFunctions GetPlatformNativeFunctions()
    {
        // Lets callers reach the native functions before OnEnable has run, such as from another
        // object's Awake.
        if(this.platformNativeFunctions == null)
        {
            EnableCorrectObject();
        }
        return this.platformNativeFunctions;
    }
    private void EnableCorrectObject()
    {
        // Always takes the steam entry of the arranger, whatever the running platform, and
        // activates that object.
        platformNativeFunctions = activeInPlatforms[PlatformType.steam];
        platformNativeFunctions.gameObject.SetActive(true);
    }

    public GameObject canvasControllerDisconnected;
    private Transform childTransform;

    public void Handle(Event_ShowCanvasControllerDisconnected args)
    {
        this.canvasControllerDisconnected.SetActive(true);
    }

    public void Handle(Event_HideCanvasControllerDisconnected args)
    {
        this.canvasControllerDisconnected.SetActive(false);

    }
    /// <summary>
    /// Uses the baseSystem cached in Awake, so the handlers are removed from the same event manager
    /// they were added to.
    /// </summary>
    private void OnDestroy()
    {
        baseSystem.eventManager.Unregister<Event_ShowCanvasControllerDisconnected>(this.Handle);
        baseSystem.eventManager.Unregister<Event_HideCanvasControllerDisconnected>(this.Handle);
    }

}
public class Event_ShowCanvasControllerDisconnected : IEvent
{
   
}
public class Event_HideCanvasControllerDisconnected : IEvent
{
   
}
