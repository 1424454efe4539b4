/*
 * Holds one GameObject per PlatformType. GetCurrent returns the steam entry when it is set and
 * falls back to the def entry, which may also be null. onSwitchControlChanged starts as a no-op.
 */
using System;
using Fenmetro;
using UnityEngine;

public class GameObjectPlatformHandler : MonoBehaviour
{
    public EnumArranger<PlatformType, GameObject> platformObjects = new EnumArranger<PlatformType, GameObject>();

    public Action onSwitchControlChanged = () => { };

    public GameObject GetCurrent()
    {
        GameObject current = platformObjects[PlatformType.steam];
        return current != null ? current : platformObjects[PlatformType.def];
    }
}
