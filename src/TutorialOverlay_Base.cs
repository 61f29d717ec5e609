/// <summary>
/// Base for tutorial overlays; subclasses lay themselves out in Initialize.
/// </summary>
public abstract class TutorialOverlay_Base : UnityEngine.MonoBehaviour {
    protected TutorialOverlay_Base() {
    }
    public abstract void Initialize();
}
