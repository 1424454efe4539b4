/*
 * Reports when a bounding box turns visible or invisible on camera, through onVisible and
 * onInvisible. Awake registers with the visibleObjectsMonitor of BaseSystem, and OnDestroy
 * unregisters. IsVisible and IsInvisible receive the reports, and each fires its event only when
 * the visible flag actually flips while detectorActive is true.
 */
using Fenmetro;
using UnityEngine;

public class DetectWhenOnCamera : MonoBehaviour
{
    [SerializeField] private Bounds bounds;
    [SerializeField] private Vector3 baseSize = new Vector3(1f,.25f,1f);
    [SerializeField] private Vector3 offset = new Vector3(0f,0f,0f);
    public bool detectorActive = true;

    /// <summary>
    /// The empty default delegates allow onVisible() and onInvisible() to be called with no
    /// subscribers and without a null check.
    /// </summary>
    public event System.Action onVisible = delegate { };
    public event System.Action onInvisible = delegate { };
    public bool visible = true;

    /// <summary>
    /// Until SetBounds is called, the box is rebuilt on every read from the current position plus
    /// offset at baseSize, so it follows the object. After SetBounds it stays fixed.
    /// </summary>
    public Bounds Bounds 
    {
        get
        {
            if(!boundsSet)
            {
                bounds.center = transform.position + offset;
                bounds.size = baseSize;
            }
            return bounds;
        }
    }

    private VisibleObjectsMonitor monitor;
    private bool boundsSet;

    private void Awake()
    {
        // Starting as visible means the first "visible" report fires nothing, while the first
        // "invisible" report fires onInvisible.
        visible = true;
        monitor = NonPersistentSingleton<BaseSystem>.Get().visibleObjectsMonitor;
        monitor.SubscribeToVisibility(this);
    }

    public void IsVisible()
    {
        // While detectorActive is false, reports are dropped and the visible flag is not updated.
        if(detectorActive && !visible)
        {
            visible = true;
            onVisible();
        }
    }

    public void IsInvisible()
    {
        if(detectorActive && visible)
        {
            visible = false;
            onInvisible();
        }
    }

    public void SetBounds(Bounds bounds) 
    {
        this.bounds = bounds;
        boundsSet = true;
    }

    private void OnDestroy()
    {
        if(monitor != null)
        {
            monitor.UnSubscribeToVisibility(this);
        }
    }

    private void OnDrawGizmos()
    {
        if(visible)
        {
            Gizmos.color = Color.blue;
        }
        else
        {
            Gizmos.color = Color.red;
        }
        Gizmos.DrawWireCube(Bounds.center, Bounds.size);

        Gizmos.color = Color.white;
    }

    private void OnDrawGizmosSelected()
    {
        if (visible)
        {
            // The same colour as OnDrawGizmos, at half alpha, as a translucent fill when selected.
            Gizmos.color = new Color(Color.blue.r, Color.blue.g, Color.blue.b, Color.blue.a / 2);
        }
        else
        {
            Gizmos.color = new Color(Color.red.r, Color.red.g, Color.red.b, Color.red.a / 2);
        }
        Gizmos.DrawCube(Bounds.center, Bounds.size);

        Gizmos.color = Color.white;
    }
}
