/*
 * Activates only the camera at the given index; an out-of-range index deactivates all of them.
 */
using UnityEngine;

public class CameraShots : MonoBehaviour
{
    public GameObject[] cameras;

    public void Activate(int cameraIndex)
    {
        for(int i = 0; i < cameras.Length; i++) 
        {
            cameras[i].SetActive(cameraIndex == i);
        }
    }
}
