// Stand-in for Unity's Application, Time, Screen, Input, SystemInfo, Debug and their enums; values come from the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return Host.Platform; } }
        public static string persistentDataPath
        {
            get
            {
                System.IO.Directory.CreateDirectory(Host.DataPath);
                return Host.DataPath;
            }
        }
        public static string streamingAssetsPath { get { return Host.StreamingAssets; } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static NetworkReachability internetReachability { get { return Host.Reachability; } }
        public static int loadedLevel { get { return World.loadedLevel; } }
        public static bool isLoadingLevel { get { return World.pendingLevel != null; } }

        public static void LoadLevel(string name)
        {
            if (World.SceneIndex(name) < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            World.pendingLevel = name;
        }

        /// <summary>Ends the run: the player sends OnApplicationQuit and reads no more commands.</summary>
        public static void Quit()
        {
            Host.Quit();
        }
    }

    public static class Time
    {
        public static float time { get { return (float)World.time; } }
        public static float unscaledTime { get { return (float)World.time; } }
        public static float deltaTime { get { return World.Step; } }
        public static int frameCount { get { return World.frame; } }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Home = 278, Menu = 319
    }

    public static class Input
    {
        internal static HashSet<KeyCode> pending = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "ValviDor console player"; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Out.WriteLine(message); }
        public static void LogError(object message) { Host.Out.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Host.Out.WriteLine("Exception: " + exception); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }
}
