/*
 * A generic module base whose InitIfNeeded runs Init only while IsInitialized returns false.
 */
using UnityEngine;

namespace Fenmetro
{
    public class MainSystemModule<T> : MonoBehaviour where T : MainSystemModule<T>
    {
        public void InitIfNeeded()
        {
            if (!IsInitialized())
            {
                Init();
            }
        }

        protected virtual void Init()
        {
        }

        protected virtual bool IsInitialized()
        {
            // The default reports true, so Init never runs unless a subclass overrides this check.
            return true;
        }
    }
}
