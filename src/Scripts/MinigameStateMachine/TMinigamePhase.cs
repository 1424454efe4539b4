/*
 * Base for minigame phases. Each phase links to a next phase set in the inspector, and the
 * minigame ticks it only while AdressablesLoaded is true, which by default is the minigame's own
 * loading flag.
 */
using UnityEngine;

public abstract class MinigamePhase : MonoBehaviour
{
    public Minigame minigame;
    [SerializeField] private MinigamePhase nextState;
    public abstract void EnterPhase();
    public abstract void UpdatePhase();
    public abstract void ExitPhase();
    public MinigamePhase Next
    {
        get
        {
            return nextState;
        }
    }

    public virtual bool AdressablesLoaded()
    {
        return minigame.AdressablesLoaded();
    }
}
