/*
 * Finds or registers one scene instance of T on demand, without keeping it across scene loads.
 */
using UnityEngine;

namespace Fenmetro
{
    public class NonPersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Get()
        {
            if (_instance == null)
            {
                // A destroyed instance compares equal to null through Unity's operator, so the
                // next call searches the scene again. This returns null if no T exists.
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }

        protected virtual void Awake()
        {
            // The first object to wake is kept; later instances keep running but are never
            // registered.
            if (_instance == null)
            {
                _instance = this as T;
            }
        }
    }
}
