/*
 * A serializable pair of a name and a Unity object reference.
 */
using System;

namespace Fenmetro
{
    [Serializable]
    public class SaveGameAsset
    {
        public string name;
        public UnityEngine.Object asset;
    }
}
