/*
 * Base class for the xunit test classes here: each test's constructor gives it its own temporary
 * data folder, resets StandIn.Engine, PlayerPrefs, localization and private static init flags, and
 * leaves one fresh keyboard and no gamepads attached. Dispose resets the engine again and deletes
 * the folder. Frames and Seconds advance simulated time at 60 frames per second.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataFolder;

        protected GameTest()
        {
            // Guid format "N" is 32 hex digits without hyphens, so each test instance gets its own
            // folder under the temp path.
            dataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", dataFolder);
            StandIn.Engine.Reset();
            PlayerPrefs.Reload();
            I2.Loc.LocalizationManager.sourcePath = null;
            ResetStatic(typeof(BaseSystem), "_initialized", false);
            ResetStatic(typeof(Fenmetro.MainSystem), "_initialized", false);
            // Index 0 is removed each time because RemoveDevice shrinks Gamepad.all; the loop ends
            // when none remain.
            while (UnityEngine.InputSystem.Gamepad.all.Count > 0)
            {
                UnityEngine.InputSystem.InputSystem.RemoveDevice(UnityEngine.InputSystem.Gamepad.all[0]);
            }
            if (UnityEngine.InputSystem.Keyboard.current != null)
            {
                UnityEngine.InputSystem.InputSystem.RemoveDevice(UnityEngine.InputSystem.Keyboard.current);
            }
            UnityEngine.InputSystem.InputSystem.AddDevice<UnityEngine.InputSystem.Keyboard>();
        }

        static void ResetStatic(Type type, string field, object value)
        {
            // GetField returns null when no non-public static field has that name, and SetValue
            // then throws.
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        protected static void Frames(int count, float seconds = 1f / 60f)
        {
            StandIn.Engine.Frames(count, seconds);
        }

        protected static void Seconds(float seconds)
        {
            // Time is turned into 60 Hz frames rounded up: 0.5 s gives 30 frames, 0.51 s gives 31.
            StandIn.Engine.Frames(Mathf.CeilToInt(seconds * 60f), 1f / 60f);
        }

        /// <summary>
        /// Virtual so subclasses can detach their own devices first and then call this.
        /// </summary>
        public virtual void Dispose()
        {
            StandIn.Engine.Reset();
            if (Directory.Exists(dataFolder))
            {
                Directory.Delete(dataFolder, true);
            }
        }
    }
}
