/*
 * A coroutine that blinks every renderer under this object. Each blink hides the renderers for
 * half of interval, then shows them for the other half: 3 blinks at 0.4 take about 1.2 s. All
 * renderers end enabled, even those that were off before.
 */
using System.Collections;
using UnityEngine;

public class BlinkRenderer : MonoBehaviour
{
    public IEnumerator BlinkRendererEffect(int blinks, float interval)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < blinks; i++)
        {
            SetVisible(renderers, false);
            yield return new WaitForSeconds(interval / 2f);
            SetVisible(renderers, true);
            yield return new WaitForSeconds(interval / 2f);
        }
    }

    private void SetVisible(Renderer[] renderers, bool visible)
    {
        foreach (Renderer blinkRenderer in renderers)
        {
            blinkRenderer.enabled = visible;
        }
    }
}
