/*
 * Native-functions variant holding references to runtime, save and log objects.
 */
using UnityEngine;


public class PlatformNativeFunctionsXBOX : PlatformNativeFunctions
{
    private bool m_StopExecution = false;
    public GamingRuntimeManagerMk2 gamingRuntimeManager;
    public XBOXSaveManager saveManager;
    public GameObject canvasUserManagerLog;

   

   
}
