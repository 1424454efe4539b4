// Stand-in for Steamworks.NET: answers as a Steam client that is not running (no user, nothing stored) unless the host sets SteamAPI.clientRunning, and callbacks that the host may raise while the API is up.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool clientRunning;

        internal static bool initialized;

        internal static event System.Action onShutdown = () => { };

        public static bool Init()
        {
            initialized = clientRunning;
            return initialized;
        }

        public static void Shutdown()
        {
            initialized = false;
            onShutdown();
        }
    }

    public struct AccountID_t
    {
        public uint m_AccountID;

        public AccountID_t(uint value)
        {
            m_AccountID = value;
        }
    }

    public struct CSteamID
    {
        public static readonly CSteamID Nil = new CSteamID();

        public ulong m_SteamID;

        public CSteamID(ulong steamID)
        {
            m_SteamID = steamID;
        }

        public AccountID_t GetAccountID()
        {
            return new AccountID_t((uint)(m_SteamID & 0xFFFFFFFFul));
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            // Always gives Nil; Steamworks.NET returns the signed-in user's Steam ID.
            return CSteamID.Nil;
        }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName)
        {
            // Succeeds for any name while initialized; Steam rejects achievement names not defined
            // for the app.
            return SteamAPI.initialized;
        }

        public static bool StoreStats()
        {
            // Never succeeds; Steamworks.NET passes the call to the Steam client.
            return false;
        }
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> _registered = new List<Callback<T>>();

        static Callback()
        {
            SteamAPI.onShutdown += _registered.Clear;
        }

        readonly DispatchDelegate _func;

        Callback(DispatchDelegate func)
        {
            _func = func;
            _registered.Add(this);
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }

        public static void Dispatch(T param)
        {
            if (!SteamAPI.initialized)
            {
                return;
            }
            foreach (Callback<T> callback in _registered.ToArray())
            {
                callback._func(param);
            }
        }
    }
}
