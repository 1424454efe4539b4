// Stand-in for Unity's UnityEngine.LayerMask: a 32-bit layer mask and the table of layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] _names = CreateNames();

        int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        static string[] CreateNames()
        {
            string[] names = new string[32];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "";
            }
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (_names)
            {
                int free = -1;
                for (int i = 0; i < _names.Length; i++)
                {
                    if (_names[i] == layerName)
                    {
                        return i;
                    }
                    if (free < 0 && _names[i].Length == 0)
                    {
                        free = i;
                    }
                }
                // Unlike Unity, where an unknown name gives -1, an unknown name here takes the
                // first empty slot and keeps it. For example, the first new name gets layer 3. The
                // result is -1 only for a null or empty name, or when all 32 slots hold names.
                if (free >= 0)
                {
                    _names[free] = layerName;
                }
                return free;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
