/*
 * Hides a pinata's mesh renderers and disables its animators while the DetectWhenOnCamera detector
 * reports it off screen, and restores them when it becomes visible. On restore it plays
 * "PoppingIn" from normalized time 1, so the pinata reappears at that clip's final pose. The
 * subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;

public class PinataHideOffCamera : MonoBehaviour
{
  [SerializeField] DetectWhenOnCamera detector;

  [SerializeField] bool autoFill = true;

  [SerializeField] MeshRenderer[] meshRenderers;
  [SerializeField] Animator[] animators;

  void Awake()
  {
    detector.onVisible += ShowPinata;
    detector.onInvisible += HidePinata;
  }

  void ShowPinata()
  {
    for (int i = 0; i < meshRenderers.Length; i++)
    {
      meshRenderers[i].enabled = true;
    }

    for (int i = 0; i < animators.Length; i++)
    {
      animators[i].enabled = true;
      animators[i].Play("PoppingIn", -1, 1);
    }
  }

  void HidePinata()
  {
    for (int i = 0; i < meshRenderers.Length; i++)
    {
      meshRenderers[i].enabled = false;
    }

    for (int i = 0; i < animators.Length; i++)
    {
      animators[i].enabled = false;
    }
  }


  void OnDestroy()
  {
    if (null != detector)
    {
      detector.onVisible -= ShowPinata;
      detector.onInvisible -= HidePinata;
    }
  }


}
