/*
 * Timeline behaviour carrying lists of named float and colour values that a MaterialClip passes
 * into the graph. KeyValue pairs a parameter key with a value, and the float and colour subclasses
 * are the concrete serializable types the lists hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Fenmetro
{
    [System.Serializable]
    public class MaterialBehaviour : PlayableBehaviour
    {
        public Params parameters;

        public class KeyValue<T>
        {
            public string parameterKey;
            public T parameterValue;
        }

        [System.Serializable]
        public class KeyValueFloat : KeyValue<float>
        {
        }

        [System.Serializable]
        public class KeyValueColor : KeyValue<Color>
        {
        }

        [System.Serializable]
        public class Params
        {
            public List<KeyValueFloat> keyValueFloats = new List<KeyValueFloat>();
            public List<KeyValueColor> keyValueColors = new List<KeyValueColor>();
        }
    }
}
