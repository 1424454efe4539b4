/*
 * Spins the mirror model about its own vertical axis from the first player's right stick. Each
 * time it is enabled, it restores the starting rotation.
 */
using UnityEngine;
using Fenmetro;

public class MirrorSet : MonoBehaviour
{
    public GameObject mirrorSunny;
    public float rotationSpeed = 75;
    private Quaternion initialRotation;

    private void Awake()
    {
        initialRotation = mirrorSunny.transform.rotation;
    }

    private void OnEnable()
    {
        mirrorSunny.transform.rotation = initialRotation;
    }
    private void Update()
    {
        var RightAxis = BaseSystem.Get().inputs[0].GetRightAxis();
        // At full tilt this turns rotationSpeed degrees per second, with the sign flipped against
        // the stick's x value.
        mirrorSunny.transform.RotateAround(
            mirrorSunny.transform.position,
            Vector3.up,
            -1 * rotationSpeed * Time.deltaTime * RightAxis.x);
    }


}
