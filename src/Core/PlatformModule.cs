/*
 * Holds Android, iOS and dummy variants of a module; on Awake it keeps the dummy variant as the
 * active module and destroys the other two.
 */
using UnityEngine;

namespace Fenmetro
{
    public class PlatformModule<T> : MonoBehaviour where T : Object
    {
        [SerializeField] private T _androidModule;
        [SerializeField] private T _iOsModule;
        [SerializeField] private T _dummyModule;

        private T _module;
        public T module { get => _module; }

        void Awake()
        {
            SetModule(_dummyModule);
        }

        void SetModule(T module)
        {
            if (module != _androidModule) Destroy(_androidModule);
            if (module != _iOsModule) Destroy(_iOsModule);
            if (module != _dummyModule) Destroy(_dummyModule);

            _module = module;
        }
    }
}
