/*
 * Holds a serialised list of beat entries, each a time plus a flag marking large beats.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BeatType
{
    public bool large;
    public float time;
}

public class Puncher : MonoBehaviour
{
    public FashionShowConfiguration configuration;
    public AudioSource source;
    public List<BeatType> punches = new List<BeatType>();
}
