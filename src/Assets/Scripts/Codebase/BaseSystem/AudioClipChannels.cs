using UnityEngine;

public class AudioClipChannels : MonoBehaviour
{
}
