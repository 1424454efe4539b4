/*
 * Two parallel hierarchical state machines: one for the guide navigator's movement and one for
 * when the guide signals the player. Each state finds its parent in the hierarchy and asks up the
 * chain for the shared navigator or guide system until an FSM root answers. Switching deactivates
 * the old state's GameObject and activates the new one, so each state does its setup in OnEnable.
 * The guide states wait, signal and idle on timers, and spawn the navigator only while the
 * player's character is grounded.
 */
using UnityEngine;

namespace GuideSystemNavigation
{
    public class AINavigatorState : MonoBehaviour
    {
        public AINavigatorState parent;
        public AINavigatorState current;

        /// <summary>
        /// When parent is not assigned in the inspector, it is taken from the GameObject's
        /// transform parent, if that has a state component.
        /// </summary>
        protected void Awake()
        {
            if (parent == null)
            if (transform.parent.GetComponent<AINavigatorState>() != null)
                parent = transform.parent.GetComponent<AINavigatorState>();
        }

        public virtual AINavigator GetNavigator()
        {
            return parent.GetNavigator();
        }

        /// <summary>
        /// Reselecting the current state only re-activates it. If it is already active, OnEnable
        /// does not run again.
        /// </summary>
        public void SetCurrent(AINavigatorState newState)
        {
            if (newState != current)
            {
                current.gameObject.SetActive(false);
                current = newState;
            }
            current.gameObject.SetActive(true);
        }

        public System.Action onEnd = () => { };
    }

    public class FSM_AINavigator : AINavigatorState
    {
        AINavigatorState currentState;
        AINavigatorState lastState;

        public AINavigatorState CurrentState { get { return currentState; } }
        public AINavigatorState LastState { get { return lastState;}  }

        [SerializeField] private AINavigator navigator;
        [SerializeField] private AINavigatorSpawnState spawn;
        [SerializeField] private AINavigatorAdjustFlyingState adjustFly;
        public AINavigatorFlyState fly;
        [SerializeField] private AINavigatorIdleState idle;
        [SerializeField] private AINavigatorHideState hide;
        

        public override AINavigator GetNavigator()
        {
            return navigator;
        }

        public void Fly()
        {
            SetCurrent(adjustFly);
        }

        /// <summary>
        /// Visuals are turned off and the navigator is moved to origin before the spawn state
        /// starts.
        /// </summary>
        public void Spawn(Vector3 origin, Quaternion rotation)
        {
            navigator.visuals.SetActive(false);
            navigator.transform.position = origin;
            SetCurrent(spawn);
        }

        public void Idle()
        {
            SetCurrent(idle);
        }

        public void Hide()
        {
            SetCurrent(hide);
        }

        /// <summary>
        /// Subscriptions here are mirrored by OnDisable so that re-enabling does not stack
        /// handlers.
        /// </summary>
        private void OnEnable()
        {
            spawn.onFly += Fly;
            fly.onSpawn += Spawn;
            fly.onIdle += Idle;
            idle.onSpawn += Spawn;
        }

        private void OnDisable()
        {
            spawn.onFly -= Fly;
            fly.onSpawn -= Spawn;
            fly.onIdle -= Idle;
            idle.onSpawn -= Spawn;
        }
    }

    public class FSM_GuideSystem : GuideSystemState
    {
        GuideSystemState currentState;
        GuideSystemState lastState;

        [SerializeField] private GuideSystem guideSystem;
        [SerializeField] GuideSystemWaitingState wait;
        [SerializeField] GuideSystemSignalingState signal;
        [SerializeField] GuideSystemIdleState idle;
        [SerializeField] GuideSystemStoppedState stop;

        public override GuideSystem GetGuideSystem()
        {
            return guideSystem;
        }

        public GuideSystemState CurrentState { get { return currentState; } }
        public GuideSystemState LastState { get { return lastState; } }

        public void Wait()
        {
            SetCurrent(wait);
        }

        public void Signal()
        {
            SetCurrent(signal);
        }

        public void Idle()
        {
            SetCurrent(idle);
        }

        public void Stop()
        {
            SetCurrent(stop);
        }

        /// <summary>
        /// Wait, signal and idle raise events that switch among themselves or to stop. The same set
        /// is removed in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            wait.onSignal += Signal;
            wait.onStop += Stop;
            signal.onWait += Wait;
            signal.onStop += Stop;
            signal.onIdle += Idle;
            idle.onSignal += Signal;
            idle.onStop += Stop;
            idle.onWait += Wait;
        }

        private void OnDisable()
        {
            wait.onSignal -= Signal;
            wait.onStop -= Stop;
            signal.onWait -= Wait;
            signal.onStop -= Stop;
            signal.onIdle -= Idle;
            idle.onSignal -= Signal;
            idle.onStop -= Stop;
            idle.onWait -= Wait;
        }
    }

    public class GuideSystemIdleState : GuideSystemState
    {
        public event System.Action onSignal = () => { };
        public event System.Action onWait = () => { };
        public event System.Action onStop = () => { };

        GuideSystem guideSystem;
        Vector3 currentIdleDestination;
        [SerializeField] private float timeToSignal;
        float currentTimeToSignal;
        

        void Update()
        {
            // x stays true only while the destination is within 0.01 of the position recorded on
            // entry on each axis.
            bool x = Mathf.Abs(guideSystem.CurrentDestination.position.x - currentIdleDestination.x) < 0.01f;
                 x &= Mathf.Abs(guideSystem.CurrentDestination.position.y - currentIdleDestination.y) < 0.01f;
                 x &= Mathf.Abs(guideSystem.CurrentDestination.position.z - currentIdleDestination.z) < 0.01f;
            currentTimeToSignal += Time.deltaTime;
            // Signals when the timer runs out, when the navigator is not visible, or when the
            // destination has moved. The condition is checked every frame until the parent
            // switches away.
            if (currentTimeToSignal >= timeToSignal || !guideSystem.navigator.IsVisible || !x)
            {
                onSignal();
            }
        }

        private void OnEnable()
        {
            guideSystem = GetGuideSystem();
            currentTimeToSignal = 0;
            currentIdleDestination = guideSystem.CurrentDestination.position;
            // Runs on this state, so Unity stops the coroutine if the state's GameObject is
            // deactivated.
            StartCoroutine(guideSystem.navigator.ResetTrailWhenEnded());
        }
    }

    public class GuideSystemSignalingState : GuideSystemState
    {
        public event System.Action onWait = () => { };
        public event System.Action onIdle = () => { };
        public event System.Action onStop = () => { };

        GuideSystem guideSystem;
        public float signalInterval;
        float currentSignalInterval;
        bool waitingForSignalEvent;

        void Update()
        {
            currentSignalInterval += Time.deltaTime;
            // After the interval, a visible navigator only sets waitingForSignalEvent. The spawn
            // happens on the first frame it is not visible, which also clears the flag.
            if (currentSignalInterval >= signalInterval)
            {
                if (guideSystem.navigator.IsVisible && !waitingForSignalEvent)
                    waitingForSignalEvent = true;
                else
                if (!guideSystem.navigator.IsVisible)
                {
                    waitingForSignalEvent = false;
                    Signal();
                }
            }
        }

        void Signal()
        {
            // When not grounded the timer is not reset, so the next frame tries again until the
            // character lands.
            if (guideSystem.character.bodyController.grounded)
            {
                guideSystem.navigator.Spawn(guideSystem.GetDestination());
                currentSignalInterval = 0;
            }
        }

        private void OnEnable()
        {
            guideSystem = GetGuideSystem();
            // If the character is airborne, the interval is set to float.MaxValue so the first
            // Update treats it as already elapsed and spawns as soon as the character is grounded.
            if (guideSystem.character.bodyController.grounded)
            {
                guideSystem.navigator.Spawn(guideSystem.GetDestination());
                currentSignalInterval = 0;
            }
            else
                currentSignalInterval = float.MaxValue;
        }
    }

    public class GuideSystemState : MonoBehaviour
    {
        public GuideSystemState parent;
        public GuideSystemState current;

        protected void Awake()
        {
            if (parent == null)
                if (transform.parent.GetComponent<GuideSystemState>() != null)
                    parent = transform.parent.GetComponent<GuideSystemState>();
        }

        public virtual GuideSystem GetGuideSystem()
        {
            return parent.GetGuideSystem();
        }

        public void SetCurrent(GuideSystemState newState)
        {
            if (newState != current)
            {
                current.gameObject.SetActive(false);
                current = newState;
            }
            current.gameObject.SetActive(true);
        }

        public System.Action onEnd = () => { };
    }

    public class GuideSystemStoppedState : GuideSystemState
    {
        GuideSystem guideSystem;

        private void OnEnable()
        {
            guideSystem = GetGuideSystem();
            guideSystem.navigator.Hide();
        }
    }

    public class GuideSystemWaitingState : GuideSystemState
    {
        public event System.Action onSignal = () => { };
        public event System.Action onStop = () => { };

        GuideSystem guideSystem;
        [SerializeField] private float timeToSignal;
        [SerializeField] private float noMovingSignalTime;
        Vector3 oldCharacterPosition;
        float currentTimeToSignal;
        float currentNoMovingSignalTime;
        bool waitingForGrounded;

        void Update()
        {
            currentTimeToSignal += Time.deltaTime;
            if (currentTimeToSignal >= timeToSignal)
            {
                onSignal();
            }
            PlayerNotMoving();
        }

        void PlayerNotMoving()
        {
            // Counts time while the character moved 0.01 or less since the last frame. Any larger
            // move resets the count, unless a spawn is already waiting for landing.
            if (waitingForGrounded || Vector3.Distance(oldCharacterPosition, guideSystem.character.transform.position) <= 0.01f)
            {
                currentNoMovingSignalTime += Time.deltaTime;
                if (currentNoMovingSignalTime >= noMovingSignalTime)
                {
                    // Reaching noMovingSignalTime spawns the navigator only on the ground. In the
                    // air, waitingForGrounded keeps the count running even while moving, and the
                    // spawn happens on landing.
                    if (guideSystem.character.bodyController.grounded)
                    {
                        guideSystem.navigator.Spawn(guideSystem.GetDestination());
                        currentNoMovingSignalTime = 0;
                        waitingForGrounded = false;
                    }
                    else
                        waitingForGrounded = true;
                }
            }
            else
                currentNoMovingSignalTime = 0;
            // Stored every frame, so the stillness check compares consecutive frames, not the
            // position at entry.
            oldCharacterPosition = guideSystem.character.transform.position;
        }

        private void OnEnable()
        {
            guideSystem = GetGuideSystem();
            currentTimeToSignal = 0;
            // The navigator is hidden on entry; timeToSignal seconds later onSignal moves the
            // machine to signaling.
            guideSystem.navigator.Hide();
        }
    }
}
