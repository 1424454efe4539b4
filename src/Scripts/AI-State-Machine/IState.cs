/// <summary>
/// A state contract: an ID, plus enter, per-frame, physics-step and exit hooks.
/// </summary>
public interface IState
{
    string StateID { get; }
    void EnterState();
    void UpdateState();
    void FixedUpdateState();
    void ExitState();
}
