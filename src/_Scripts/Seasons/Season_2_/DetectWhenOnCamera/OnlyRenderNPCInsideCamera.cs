/*
 * Turns an NPC's renderers, animators, listed scripts and particles on or off as the detector
 * reports it entering or leaving the camera view. During a camera-message conversation, detector
 * events are ignored. NPCs named in the conversation, matched by GameObject name, are shown, and
 * all others are hidden. When the conversation ends, detector handling resumes, and the detector's
 * visible flag is cleared for NPCs that were not in it. CinematicMode pauses the detector the same
 * way for cinematics but always shows the NPC.
 */
using UnityEngine;

public class OnlyRenderNPCInsideCamera : MonoBehaviour, IHandles<CameraMessageStartedEvent>, IHandles<CameraMessageEndedEvent>

{
    [SerializeField] private bool autoFill = true;
    [SerializeField] private DetectWhenOnCamera detector;

    [SerializeField] private SkinnedMeshRenderer[] skinnedMeshRenderers;
    [SerializeField] private MeshRenderer[] meshRenderers;
    [SerializeField] private Animator[] animators;
    [SerializeField] private MonoBehaviour[] scripts;
    [SerializeField] private ParticleSystem[] particles;

    private BaseSystem baseSystem;

    private void Awake()
    {
        baseSystem = BaseSystem.Get();

        // Eventos
        baseSystem.eventManager.Register<CameraMessageStartedEvent>(Handle);
        baseSystem.eventManager.Register<CameraMessageEndedEvent>(Handle);

        // Detector
        detector.onVisible += ShowNPC;
        detector.onInvisible += HideNPC;
    }


    private void ShowNPC()
    {
        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            skinnedMeshRenderers[i].enabled = true;
        for (int i = 0; i < meshRenderers.Length; i++)
            meshRenderers[i].enabled = true;
        for (int i = 0; i < animators.Length; i++)
            animators[i].enabled = true;
        for (int i = 0; i < scripts.Length; i++)
            scripts[i].enabled = true;

        for (int i = 0; i < particles.Length; i++)
            particles[i].Play();
    }

    private void HideNPC()
    {
        for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            skinnedMeshRenderers[i].enabled = false;
        for (int i = 0; i < meshRenderers.Length; i++)
            meshRenderers[i].enabled = false;
        for (int i = 0; i < animators.Length; i++)
            animators[i].enabled = false;
        for (int i = 0; i < scripts.Length; i++)
            scripts[i].enabled = false;
        for (int i = 0; i < particles.Length; i++)
            particles[i].Stop();
    }

    public void CinematicMode(bool cinematicMode)
    {
        if (cinematicMode)
        {
            detector.onVisible -= ShowNPC;
            detector.onInvisible -= HideNPC;

            ShowNPC();
        }
        else
        {
            // Marks the detector as visible to match the shown state that cinematic mode left,
            // before its events are handled again.
            detector.visible = true;

            detector.onVisible += ShowNPC;
            detector.onInvisible += HideNPC;
        }
    }

    public void Handle(CameraMessageStartedEvent args)
    {
        // Both handlers are removed before deciding, so the detector cannot undo this show or hide
        // while the conversation lasts.
        detector.onVisible -= ShowNPC;
        detector.onInvisible -= HideNPC;

        var isOnList = args.charactersInConversation.Exists(t => t == gameObject.name);

        if (!isOnList)
        {
            HideNPC();
            return;
        }

        ShowNPC();
    }

    public void Handle(CameraMessageEndedEvent args)
    {

        var isOnList = args.charactersInConversation.Exists(t => t == gameObject.name);

        if (!isOnList)
        {
            // An NPC missing from the list was hidden by the started handler, so the detector's
            // flag is set to false to match that state.
            detector.visible = false;
        }

        detector.onVisible += ShowNPC;
        detector.onInvisible += HideNPC;


    }

    // Quitar eventos
    private void OnDestroy()
    {
        if(null != detector)
        {
            detector.onVisible -= ShowNPC;
            detector.onInvisible -= HideNPC;
        }

        if (baseSystem)
        {
            baseSystem.eventManager.Unregister<CameraMessageStartedEvent>(Handle);
            baseSystem.eventManager.Unregister<CameraMessageEndedEvent>(Handle);
        }
            
    }
}
