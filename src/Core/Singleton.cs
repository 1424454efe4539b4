/*
 * A persistent variant that keeps the first instance across scene loads and destroys the whole
 * GameObject of any later duplicate.
 */
using UnityEngine;

namespace Fenmetro
{
    public class Singleton<T> : NonPersistentSingleton<T> where T : MonoBehaviour
    {
        protected override void Awake()
        {
            if (_instance != null && _instance != this)
            {
                // This destroys the entire duplicate GameObject, including any other components on
                // it, and stops before registering.
                Destroy(gameObject);
                return;
            }
            _instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }
}
