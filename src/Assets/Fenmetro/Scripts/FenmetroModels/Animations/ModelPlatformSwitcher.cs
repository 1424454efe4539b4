/*
 * Unity component with an Inspector-set reverse flag and two GameObject lists, plus a private
 * toggled flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelPlatformSwitcher : MonoBehaviour
{
    public bool reverse;
    private bool toggled;
    public List<GameObject> meshesToHideSWITCH;
    public List<GameObject> meshesToShowSWITCH;
}
