/*
 * Holds an audio source and a list of beat times; it has no behavior.
 */
using System.Collections.Generic;
using UnityEngine;

public class Beater : MonoBehaviour
{
    public AudioSource source;
    public List<float> beats = new List<float>();
}
