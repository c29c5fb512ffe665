// The start program: options, the scene table and the prefab table. The player loop and the typed
// commands live in the engine stand-in (UnityEngine.Host).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
    // Command-line options: name -> what it sets. Each takes one value.
    static readonly Dictionary<string, Action<string>> options = new Dictionary<string, Action<string>>
    {
        { "--platform", v => Host.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), v, true) },
        { "--data", v => Host.DataPath = Path.GetFullPath(v) },
        { "--account", Apollo.StandIn.SetAccount },      // OPENID[:PLATFORM[:PF[:PFKEY[:ACCESSTOKEN[:PAYTOKEN]]]]], or none
        { "--installed", Apollo.StandIn.SetInstalled },  // qq,wechat | qq | wechat | none
        { "--notices", v => Apollo.StandIn.NoticesFile = Path.GetFullPath(v) },
        { "--wakeup", Apollo.StandIn.SetWakeup },        // OPENID[:PLATFORM[:MESSAGEEXT[:KEY=VALUE,...]]]
        { "--rules", v => RulesFile = Path.GetFullPath(v) }, // the server stand-in's rules (default Player/rules/default.json)
    };

    public static string RulesFile;

    public static int Main(string[] args)
    {
        Host.Reset();
        Host.Platform = RuntimePlatform.Android;
        Host.DataPath = Path.Combine(Path.GetTempPath(), "ValviDor");
        Apollo.StandIn.Reset();
        for (int i = 0; i < args.Length; i++)
        {
            if (!options.TryGetValue(args[i], out Action<string> set) || i + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: Player [" + string.Join(" VALUE] [", options.Keys) + " VALUE]");
                return 2;
            }
            set(args[++i]);
        }
        Register();
        Host.Start("Splash");
        Host.Run(Console.In);
        return 0;
    }

    /// <summary>The scene table (index = registration order) and the prefab table.</summary>
    public static void Register()
    {
        Host.StreamingAssets = FindStreamingAssets();
        Host.AddScene("Splash", Splash);
        Host.AddScene("XuanChang", XuanChang);
        Host.AddScene("Login", Login);
        Host.AddScene("NewMainGame", NewMainGame);
        Host.AddScene("Loading", Loading);
        Host.AddScene("Tutorial", Tutorial);
        RegisterPrefabs();
        TSDKNative.Native.Install(RulesFile);
    }

    static void Splash()
    {
        Host.Root("Splash", typeof(global::Splash), typeof(VelmeDor.U3DAutomation.U3DAutomationBehaviour));
    }

    static void XuanChang()
    {
    }

    static void Login()
    {
    }

    static void NewMainGame()
    {
    }

    static void Loading()
    {
        Host.Root("Loading", typeof(global::Loading));
    }

    static void Tutorial()
    {
    }

    // Prefabs whose own script does its work in Awake/Start without anyone fetching it: path -> component types.
    static void RegisterPrefabs()
    {
    }

    // The shipped StreamingAssets folder: 002_ValviDor/StreamingAssets in the repository above the executable.
    static string FindStreamingAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "002_ValviDor");
            if (Directory.Exists(candidate))
                return Path.Combine(candidate, "StreamingAssets");
        }
        return Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }
}
