using UnityEngine;

public class MLPInputs : MonoBehaviour
{
}
