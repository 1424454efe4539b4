/// <summary>
/// Activates the MagicMirror resource on enable. The step is reported done at once, or, when
/// holdUntilClosed is set, only after the mirror raises OnMirrorDisabled.
/// </summary>
public class MagicMirrorNode : GameNode {
    public bool holdUntilClosed = true;

    MagicMirror magicMirror;

    void OnEnable() {
        magicMirror = GetResource<MagicMirror>("");
        magicMirror.ActivateMirror();

        if (holdUntilClosed) {
            magicMirror.OnMirrorDisabled += OnMirrorClosed;
        } else {
            onStepDone(this);
        }
    }

    void OnDisable() {
        if (holdUntilClosed) {
            magicMirror.OnMirrorDisabled -= OnMirrorClosed;
        }
    }

    void OnMirrorClosed() {
        onStepDone(this);
    }
}
