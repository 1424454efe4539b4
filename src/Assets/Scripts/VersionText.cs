/*
 * At start, writes the application version, prefixed with "v: ", into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Text>().text = "v: "+ Application.version;
    }
}
