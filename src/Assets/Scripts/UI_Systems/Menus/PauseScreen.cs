/*
 * Pauses gameplay and shows the pause menu: it blanks the UI orthographic camera's culling mask,
 * disables scene canvases outside this menu, pauses looping audio that is playing, and pauses the
 * time scaler, and resuming reverses each step. Start must run first, because it gathers the
 * canvases, this screen's own canvases and the looping sources that the pause and resume paths
 * share. The index list playingSounds links a pause to its resume, so that only the sources paused
 * here get unpaused. ForcePause and ForceResume wrap the same paths for outside callers and
 * restore the focus held before the pause.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenmetro;
using UnityEngine.Events;
using System;

public class PauseScreen : MenuScreen
{
    public Animator background;

    public MenuScreen current;

    public PauseMenu pauseMenu;

    public DataObject dataObject;

    CameraSet cameraSet;

    /// <summary>
    /// Every Canvas Unity knows of, inactive ones included, is gathered once in Start, so canvases
    /// created later are not touched by pause or resume.
    /// </summary>
    private Canvas[] canvases;

    /// <summary>
    /// These canvas names stay enabled when a pause blanks the UI camera, unless the name is also
    /// listed in includeCanvas.
    /// </summary>
    static private List<string> excudeCanvas = new List<string>()
    {
        "Canvas (1)",
        "ControllerDisconnectedCanvas"
    };

    /// <summary>
    /// These canvas names are disabled on every pause, even when the canvas belongs to this screen
    /// or the camera mask was already zero.
    /// </summary>
    static private List<string> includeCanvas = new List<string>()
    {
        "FashionShowCanvas",
        "GUI",
        "PanelGameplayCanvas",
        "CanvasGroup",
        "Canvas(1)",
        "Canvas (2)"
    };

    private List<Canvas> myCanvases;

    public LayerMask uiCamLayerMask;

    private bool isPause;

    public Action<bool> onPauseToggled = delegate { };
    public Action onExitConfirmed = delegate { };

    private AudioSource[] allSound;

    public List<AudioSource> loopSounds = new List<AudioSource>();
    /// <summary>
    /// Holds the indices into loopSounds of the sources this screen paused, and resume unpauses
    /// only these, so loopSounds must keep its order while the game is paused.
    /// </summary>
    private List<int> playingSounds = new List<int>();

    Focusable beforeForceFocusable;
    /// <summary>
    /// True when ForcePause found the game already paused, which makes the next ForceResume leave
    /// that pause in place.
    /// </summary>
    bool wasPaused = false;

    void Start()
    {
        this.Focus();
        this.canvases = Resources.FindObjectsOfTypeAll<Canvas>();
        // This screen's own canvases, plus the fader's logo canvas, are never disabled by a pause
        // or re-enabled by a resume.
        this.myCanvases = new List<Canvas>(this.GetComponentsInChildren<Canvas>(true));
        var logo = BaseSystem.Get().sceneLoadFader.logoTransitionAnimator.GetComponent<Canvas>();
        if (logo)
        {
            this.myCanvases.Add(logo);
        }
        this.cameraSet = FindObjectOfType<CameraSet>();
        if (this.cameraSet)
        {
            this.cameraSet.UIOrthographicCamera.cullingMask = uiCamLayerMask;
        }
        for (int i = 0; i < this.canvases.Length; i++)
        {
            if (!this.myCanvases.Contains(this.canvases[i]))
            {
                if (this.canvases[i] != null)
                {
                    this.canvases[i].enabled = true;
                }
            }
        }
        // FindObjectsOfType returns only active sources, so looping sources that become active
        // after Start are not paused.
        allSound = FindObjectsOfType<AudioSource>();
        for (int i = 0; i < allSound.Length; i++)
        {
            if(allSound[i].loop == true)
            {
                loopSounds.Add(allSound[i]);
            }
        }
    }

    [ContextMenu("ForcePause")]
    public void ForcePause()
    {
        wasPaused = isPause;
        if (!wasPaused)
        {
            beforeForceFocusable = Focusable.focusable;
            this.OnPause(true);
        }
    }

    [ContextMenu("ForceResume")]
    public void ForceResume()
    {
        // Only undoes a pause that ForcePause started, and in either case wasPaused is reset so
        // that the next forced pair starts clean.
        if (!wasPaused && this.isPause)
        {
            if (this.cameraSet)
            {
                this.cameraSet.UIOrthographicCamera.cullingMask = uiCamLayerMask;
            }
            for (int i = 0; i < this.canvases.Length; i++)
            {
                if (!this.myCanvases.Contains(this.canvases[i]))
                {
                    if (this.canvases[i] != null)
                    {
                        this.canvases[i].enabled = true;
                    }
                }
            }
            pauseMenu.BackPauseMenu();
            if (beforeForceFocusable != null)
            {
                beforeForceFocusable.Focus();
            }
            else
            {
                this.Focus();
            }
            this.current.Show(false);
            this.current = null;
            BaseSystem.Get().timeScaler.Resume();
            this.background.SetBool("in", false);
            this.onPauseToggled(false);
            this.isPause = false;
            for (int i = 0; i < loopSounds.Count; i++)
            {
                if (loopSounds[i] != null)
                {
                    // Source i is unpaused only if OnPause recorded its index.
                    for (int j = 0; j < playingSounds.Count; j++)
                    {
                        if (i == playingSounds[j])
                        {
                            loopSounds[i].UnPause();
                        }
                    }
                }
            }
            playingSounds.Clear();
        }
        wasPaused = false;
    }

    /// <summary>
    /// Only a true press pauses, and false is ignored.
    /// </summary>
    override protected void OnPause(bool down)
    {
        if (down)
        {
            if (this.cameraSet && this.cameraSet.UIOrthographicCamera.cullingMask != 0)
            {
                this.cameraSet.UIOrthographicCamera.cullingMask = 0;
                for (int i = 0; i < canvases.Length; i++)
                {
                    if (this.canvases[i] != null)
                    {
                        // Because && binds tighter than ||, a canvas is disabled if it is neither
                        // this screen's nor excluded, or if its name is in includeCanvas.
                        if (!this.myCanvases.Contains(this.canvases[i]) && !excudeCanvas.Contains(this.canvases[i].name) || includeCanvas.Contains(canvases[i].name))
                        {
                            this.canvases[i].enabled = false;
                        }
                    }
                }
            }
            // This runs even when the mask was already zero or no CameraSet exists, so canvases
            // named in includeCanvas are hidden on every pause.
            for (int i = 0; i < canvases.Length; i++)
            {
                if (this.canvases[i] != null && includeCanvas.Contains(canvases[i].name))
                {
                    this.canvases[i].enabled = false;
                }
            }
            for (int i = 0; i < loopSounds.Count; i++)
            {
                if (loopSounds[i] != null)
                {
                    if (loopSounds[i].isPlaying)
                    {
                        loopSounds[i].Pause();
                        playingSounds.Add(i);
                    }
                }
            }
            this.SetCurrent(pauseMenu);
            this.onPauseToggled(true);
            BaseSystem.Get().timeScaler.Pause();
            this.isPause = true;
        }
    }
    /// <summary>
    /// With no previous screen the new one is shown at once; otherwise the previous screen is
    /// hidden and the new one is not shown by this method.
    /// </summary>
    public override void SetCurrent(MenuScreen next)
    {
        MenuScreen prev = this.current;
        this.current = next;
        Focusable.Blur();
        if (null != prev)
        {
            prev.Show(false);
        }
        else
        {
            this.ShowCurrent();
        }
    }

    public override void ShowCurrent()
    {
        if (null != this.current)
        {
            this.current.Show(true);
            this.background.SetBool("in", this.current.showBackground);
        }
    }
    public override void OnPauseClicked()
    {
        this.OnBackClicked();
    }
    /// <summary>
    /// Needs current to be set, as it is after OnPause; it reverses the pause and returns focus to
    /// this screen rather than to the focus saved by ForcePause.
    /// </summary>
    private void OnBackClicked()
    {
        if (this.cameraSet)
        {
            this.cameraSet.UIOrthographicCamera.cullingMask = uiCamLayerMask;
        }
        for (int i = 0; i < this.canvases.Length; i++)
        {
            if (!this.myCanvases.Contains(this.canvases[i]))
            {
                if (this.canvases[i] != null)
                {
                    this.canvases[i].enabled = true;
                }
            }
        }
        pauseMenu.BackPauseMenu();
        this.Focus();
        this.current.Show(false);
        this.current = null;
        BaseSystem.Get().timeScaler.Resume();
        this.background.SetBool("in", false);
        this.onPauseToggled(false);
        this.isPause = false;
        for (int i = 0; i < loopSounds.Count; i++)
        {
            if (loopSounds[i] != null)
            {
                for (int j = 0; j < playingSounds.Count; j++)
                {
                    if (i == playingSounds[j])
                    {
                        loopSounds[i].UnPause();
                    }
                }
            }
        }
        playingSounds.Clear();
    }

    /// <summary>
    /// Hides and clears the current screen, then raises onExitConfirmed, leaving the time scale,
    /// the canvases and the paused sounds as they are.
    /// </summary>
    public void OnExitConfirmed()
    {
        Focusable.Blur();
        MenuScreen prev = this.current;
        this.current = null;
        prev.Show(false);
        this.onExitConfirmed();
    }

    public bool IsPause()
    {
        return isPause;
    }
}
