using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TSDKNative;
using UnityEngine;
using Xunit;

/// <summary>A fresh program for a job test: the host, the stand-ins and the session reset, the scene
/// table registered, the printed lines kept in Output.</summary>
static class JobRun
{
    public static StringWriter Output;

    public static void Reset(string rules = null)
    {
        Statics.Restore();
        // The pool manager stand-in's pools by name (kept in its one object), as a new process has none.
        ((System.Collections.IDictionary)typeof(PathologicalGames.SpawnPoolsDict).GetField("mPools", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PathologicalGames.PoolManager.Pools)).Clear();
        Host.Reset();
        Output = new StringWriter();
        Host.Out = Output;
        Host.Platform = RuntimePlatform.Android;
        Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Host.DataPath = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));
        Apollo.StandIn.Reset();
        LocalStorage.Reset();
        Program.RulesFile = rules;
        Program.Register();
        Program.RulesFile = null;
    }

    /// <summary>
    /// The static fields of the program, the engine and the stand-ins as a new process starts them
    /// (read once, before any test runs): each field gets its first value back and each collection
    /// that started empty is emptied, so nothing an earlier test left (singletons, settings, event
    /// subscribers that are objects of that test) reaches the next one.
    /// </summary>
    internal static class Statics
    {
        static readonly List<(FieldInfo field, object value, int count)> start = new List<(FieldInfo, object, int)>();

        [ModuleInitializer]
        internal static void Read()
        {
            Assembly[] ours = new[] { "UnityEngine", "ValviDor", "VelmeDorU3DAutomation", "Player" }.Select(Assembly.Load).ToArray();
            List<Type> types = new List<Type>();
            foreach (Type type in ours.SelectMany(a => a.GetTypes()))
                // A generic base's statics (Singleton<T>.instance) are held per closed type.
                for (Type t = type; t != null && ours.Contains(t.Assembly); t = t.BaseType)
                    if (!t.ContainsGenericParameters && !types.Contains(t))
                        types.Add(t);
            // Every type is set up first, as one type's start may subscribe to another's event.
            foreach (Type type in types)
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo field in types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                if (!field.IsLiteral)
                {
                    object value = field.GetValue(null);
                    start.Add((field, value, Count(value)));
                }
        }

        static int Count(object value)
        {
            PropertyInfo count = value == null || value is Delegate || value is string || value is Array ? null : value.GetType().GetProperty("Count");
            return count != null && count.PropertyType == typeof(int) && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null ? (int)count.GetValue(value) : -1;
        }

        public static void Restore()
        {
            foreach ((FieldInfo field, object value, int count) in start)
            {
                if (!field.IsInitOnly)
                    field.SetValue(null, value);
                if (count == 0)
                    value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
            }
        }
    }

    /// <summary>Gives back what a later test expects untouched: the host's writer and the platform signed in.</summary>
    public static void End()
    {
        Host.Out = null;
        LoginManager.CurrentPlatform = Apollo.ApolloPlatform.None;
    }

    public static string Rules(string json)
    {
        string file = Path.Combine(Path.GetTempPath(), "ValviDor.Tests.rules." + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, json);
        return file;
    }

    /// <summary>Typed commands, one after another.</summary>
    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Host.Execute(command);
    }

    /// <summary>A file of the repository.</summary>
    public static string Repository(string relative)
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, relative)))
            dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, relative);
    }

    /// <summary>The update config the game hall keeps (as a whitelist update names it), asking for this version.</summary>
    public static void UpdateConfig(string minVersion, string newVersion)
    {
        string config = Path.Combine(Host.DataPath, "Update", "LogConfig.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(config));
        string shipped = File.ReadAllText(Repository(Path.Combine("002_ValviDor", "Config", "Log243", "LogConfig.xml")));
        File.WriteAllText(config, shipped.Replace("MiniVersion=\"2.9.0\"", "MiniVersion=\"" + minVersion + "\"").Replace("CurrVersion=\"2.9.23\"", "CurrVersion=\"" + newVersion + "\""));
        PlayerPrefs.SetString("LogConfigPath", config);
    }

    /// <summary>A rules file: these rules (a JSON array) ahead of the default rules, which answer the rest.</summary>
    public static string With(string rules)
    {
        return Rules("{ \"rules\": " + rules + ", \"then\": \"default.json\" }");
    }

    /// <summary>Starts at Login, as the splash leaves it, and runs until the scene settles.</summary>
    public static void Login(float seconds = 1)
    {
        Host.Start("Login");
        Host.Wait(seconds);
    }

    /// <summary>Signs in with the saved account and waits in the lobby.</summary>
    public static void Lobby()
    {
        Login(3);
        Assert.Equal(1, Application.loadedLevel);
    }

    /// <summary>The server stand-in sends these messages now (a JSON array).</summary>
    public static void Push(string messages)
    {
        Host.Execute("push " + Rules(messages));
        Host.Frame();
    }

    public static void Confirm()
    {
        Host.Execute("tap \"UI Root/Alert/AlertBox/ConfirmButton\"");
    }

    public static string Screen()
    {
        return Host.Dump();
    }

    /// <summary>The text of the alert on screen, or null.</summary>
    public static string AlertText()
    {
        GameObject label = Host.Find("UI Root/Alert/AlertBox/TitleAndInfo");
        return label == null ? null : label.GetComponent<UILabel>().text;
    }
}
