/*
 * State is the base of a hierarchical state machine built on the GameObject tree. Each state finds
 * its parent from its transform parent and passes GetCharacter calls up the chain until an
 * override answers. SetCurrrent switches the active child by toggling child GameObjects, which
 * fires their OnEnable and OnDisable. The virtual hooks do nothing by default.
 */
using UnityEngine;
using Fenmetro;

namespace Character
{
    public class State : MonoBehaviour
    {
        /// <summary>
        /// The empty default lets it be invoked with no subscribers.
        /// </summary>
        public System.Action onEnd = () => { };
        public State parent;
        public State current;

        protected void Awake()
        {
            // A parent set in the inspector takes priority; otherwise the State on the parent
            // transform is used.
            if(null == this.parent && this.transform.parent.GetComponent<State>())
            {
                this.parent = this.transform.parent.GetComponent<State>();
            }
        }

        public virtual T GetCharacter<T>() where T : MonoBehaviour
        {
            // Recurses up the parent chain, so a state above it must override this or the chain
            // must not run out.
            return this.parent.GetCharacter<T>();
        }

        public virtual MLPCharacter GetCharacter()
        {
            return this.parent.GetCharacter();
        }

        public void SetCurrrent(State newState)
        {
            // current must already be set when switching to a different state. Choosing the
            // current state again only re-activates it, without deactivating it first.
            if(newState != this.current)
            {
                this.current.gameObject.SetActive(false);
                this.current = newState;
            }
            this.current.gameObject.SetActive(true);
        }

        public virtual void CollisionEnter(Collision collision)
        {
        }

        public virtual void CollisionExit(Collision collision)
        {
        }

        public virtual void CollisionStay(Collision collision)
        {
        }

        public virtual void Idle()
        {
        }

        public virtual void Walk()
        {
        }

        public virtual void Wait()
        {
        }

        public virtual void Wait(System.Action startTaskCallback)
        {
        }

        public virtual void Alicorn(System.Action startTaskCallback, AlicorningMode mode)
        {
        }

        public virtual void Reposition(Transform destination, System.Action onRepositionDone)
        {
        }
    }
}
