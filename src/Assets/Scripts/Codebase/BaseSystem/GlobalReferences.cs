/*
 * Holds a MainCamera reference; BuildBaseSystem sets it to the tagged camera and ChangeCarmera
 * replaces it.
 */
using UnityEngine;

public class GlobalReferences : MonoBehaviour
{
    public Camera MainCamera;

    public void ChangeCarmera(Camera camera)
    {
        MainCamera = camera;
    }
}
