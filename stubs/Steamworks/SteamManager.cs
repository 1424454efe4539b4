// Stand-in for Steamworks.NET's SteamManager: starts the Steam API once, tells whether it is up and shuts it down when destroyed.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;

    bool m_bInitialized;

    public static bool Initialized => s_instance != null && s_instance.m_bInitialized;

    void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogWarning("[Steamworks.NET] SteamAPI_Init() failed: Steam is not running.");
        }
    }

    void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
            if (m_bInitialized)
            {
                SteamAPI.Shutdown();
            }
        }
    }
}
