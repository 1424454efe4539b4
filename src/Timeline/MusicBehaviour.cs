/*
 * Timeline behaviour holding the audio clip that a music clip starts and whether it loops, which
 * defaults to true.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace Fenmetro
{
    [Serializable]
    public class MusicBehaviour : PlayableBehaviour
    {
        public Params parameters;

        [System.Serializable]
        public class Params
        {
            public AudioClip audioClip;
            public bool loop = true;
        }
    }
}
