// Stand-in for the DynamicBone package's DynamicBone: keeps the spring settings the game sets; no bones are simulated.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
    public float m_Elasticity = 0.1f;
    public float m_Inert;
    public Vector3 m_Force = Vector3.zero;
}
