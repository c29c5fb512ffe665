// The player around the engine stand-in: scene and prefab tables, frames, typed commands and the screen dump.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>>();
        static bool quitting;

        static TextWriter output;

        /// <summary>Where Debug.Log and the commands write; standard output unless set. Synchronized, as
        /// finalizers log from their own thread.</summary>
        public static TextWriter Out { get { return output ?? Console.Out; } set { output = value == null ? null : TextWriter.Synchronized(value); } }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
        public static string DataPath { get; set; } = Path.Combine(Path.GetTempPath(), "ValviDor");
        public static string StreamingAssets { get; set; } = "";
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        static Host()
        {
            AddBuiltIns();
        }

        public static void Reset()
        {
            World.Reset();
            commands.Clear();
            AddBuiltIns();
            quitting = false;
        }

        public static void AddScene(string name, Action build)
        {
            World.scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void AddPrefab(string path, params Type[] components)
        {
            World.prefabs[path] = components;
        }

        public static void AddCommand(string name, Action<string> handler)
        {
            commands[name] = handler;
        }

        public static GameObject Root(string name, params Type[] components)
        {
            return Make(name, null, components);
        }

        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            return Make(name, parent.transform, components);
        }

        static GameObject Make(string name, Transform parent, Type[] components)
        {
            World.deferSync++;
            GameObject go;
            try
            {
                go = new GameObject(name, parent, true, false);
                foreach (Type t in components)
                    go.AddComponent(t);
            }
            finally
            {
                World.deferSync--;
            }
            World.SyncTree(go);
            return go;
        }

        public static void Strict(GameObject go, params string[] childPaths)
        {
            go.strict = true;
            foreach (string path in childPaths)
            {
                Transform cur = go.transform;
                foreach (string segment in path.Split('/'))
                {
                    Transform next = null;
                    foreach (Transform c in cur.children)
                        if (c.gameObject.name == segment)
                            next = c;
                    cur = next ?? World.Placeholder(segment, cur).transform;
                }
            }
        }

        public static void Start(string scene)
        {
            quitting = false;
            World.LoadScene(scene);
        }

        public static void Frame()
        {
            World.Frame();
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / World.Step - 1e-4);
            for (int i = 0; i < frames && !quitting; i++)
                World.Frame();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as a phone does when the app is left or resumed.</summary>
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in World.All(false))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed && World.FindMethod(c.GetType(), message, args.Length) != null)
                        World.Invoke(c, message, args);
        }

        internal static void Quit()
        {
            if (quitting)
                return;
            quitting = true;
            Broadcast("OnApplicationQuit");
        }

        public static void Execute(string line)
        {
            Out.WriteLine("> " + line);
            string rest;
            string name = Next(line, out rest);
            if (name == null)
                return;
            if (commands.TryGetValue(name, out Action<string> handler))
            {
                try
                {
                    handler(rest);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IOException || e is OverflowException)
                {
                    Out.WriteLine(name + ": " + e.Message);
                }
            }
            else
                Out.WriteLine("unknown command: " + name);
        }

        public static void Run(TextReader input)
        {
            string line;
            while (!quitting && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                Execute(line.Trim());
            }
            Quit();
        }

        public static GameObject Find(string path)
        {
            string[] segments = Split(path);
            foreach (GameObject root in World.roots.ToArray())
                if (root.name == segments[0] && root.activeInHierarchy)
                {
                    GameObject found = World.FindPath(root, segments, 1);
                    if (found != null)
                        return found;
                }
            return null;
        }

        static string[] Split(string path)
        {
            return path.Trim('/').Split('/');
        }

        public static string Dump(string path = null)
        {
            StringBuilder sb = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in World.roots.ToArray())
                    if (root.activeInHierarchy)
                        DumpTree(root, 0, sb);
            }
            else
            {
                GameObject go = Find(path);
                if (go == null)
                    sb.Append("no object: ").Append(path).Append('\n');
                else
                    DumpTree(go, 0, sb);
            }
            return sb.ToString();
        }

        static void DumpTree(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components)
            {
                if (c is Behaviour b && !b.enabled)
                    continue;
                string text = StringProperty(c, "text");
                if (text != null)
                    sb.Append(" label \"").Append(text.Replace("\n", "\\n")).Append('"');
                string sprite = StringProperty(c, "spriteName");
                if (sprite != null)
                    sb.Append(" sprite \"").Append(sprite).Append('"');
            }
            sb.Append('\n');
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    DumpTree(child.gameObject, depth + 1, sb);
        }

        static PropertyInfo StringPropertyInfo(Type type, string name)
        {
            PropertyInfo p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            return p != null && p.PropertyType == typeof(string) && p.CanRead && p.GetIndexParameters().Length == 0 ? p : null;
        }

        static string StringProperty(Component c, string name)
        {
            PropertyInfo p = StringPropertyInfo(c.GetType(), name);
            if (p == null)
                return null;
            try
            {
                return (string)p.GetValue(c);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        // ---- typed commands ----

        static void AddBuiltIns()
        {
            commands["tap"] = Tap;
            commands["drag"] = Drag;
            commands["send"] = Send;
            commands["type"] = TypeText;
            commands["key"] = Key;
            commands["wait"] = rest => Wait(float.Parse(rest.Trim(), CultureInfo.InvariantCulture));
            commands["dump"] = rest => Out.Write(Dump(rest.Trim().Length == 0 ? null : Unquote(rest.Trim())));
            commands["quit"] = rest => Quit();
        }

        static GameObject Target(string rest, out string after)
        {
            string path = Next(rest, out after);
            GameObject go = path == null ? null : Find(path);
            if (go == null)
                Out.WriteLine("no object: " + path);
            return go;
        }

        static void Tap(string rest)
        {
            GameObject go = Target(rest, out rest);
            if (go == null)
                return;
            Send(go, "OnPress", true);
            Send(go, "OnPress", false);
            Send(go, "OnClick");
            Frame();
        }

        // A touch that goes down on the object, moves by DX DY over a frame and is let go.
        static void Drag(string rest)
        {
            GameObject go = Target(rest, out rest);
            if (go == null)
                return;
            string[] d = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Send(go, "OnPress", true);
            Send(go, "OnDrag", new Vector2(float.Parse(d[0], CultureInfo.InvariantCulture), float.Parse(d[1], CultureInfo.InvariantCulture)));
            Frame();
            Send(go, "OnPress", false);
            Frame();
        }

        static int Send(GameObject go, string method, params object[] args)
        {
            int found = 0;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed)
                    continue;
                MethodInfo m = World.FindMethod(c.GetType(), method, args.Length);
                if (m == null)
                    continue;
                found++;
                object[] converted = new object[args.Length];
                ParameterInfo[] ps = m.GetParameters();
                for (int i = 0; i < args.Length; i++)
                    converted[i] = Convert(args[i], ps[i].ParameterType);
                World.Invoke(c, method, converted);
            }
            return found;
        }

        static object Convert(object value, Type type)
        {
            if (!(value is string s) || type == typeof(string) || type == typeof(object))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        static void Send(string rest)
        {
            GameObject go = Target(rest, out rest);
            if (go == null)
                return;
            string method = Next(rest, out rest);
            string arg = Unquote(rest.Trim());
            int found = arg.Length == 0 ? Send(go, method) : Send(go, method, arg);
            if (found == 0)
                Out.WriteLine("no method " + method + " on " + go.name);
            Frame();
        }

        static void TypeText(string rest)
        {
            GameObject go = Target(rest, out rest);
            if (go == null)
                return;
            string text = Unquote(rest.Trim());
            foreach (Component c in go.components)
            {
                PropertyInfo p = StringPropertyInfo(c.GetType(), "value");
                if (p != null && p.CanWrite)
                {
                    p.SetValue(c, text);
                    Frame();
                    return;
                }
            }
            Out.WriteLine("no input field on " + go.name);
        }

        static void Key(string rest)
        {
            if (!Enum.TryParse(rest.Trim(), true, out KeyCode key))
            {
                Out.WriteLine("unknown key: " + rest.Trim());
                return;
            }
            Input.pending.Add(key);
            Frame();
        }

        // Reads one word or "quoted words" and hands back the rest of the line.
        static string Next(string line, out string rest)
        {
            line = line.TrimStart();
            if (line.Length == 0)
            {
                rest = "";
                return null;
            }
            int end;
            string word;
            if (line[0] == '"')
            {
                end = line.IndexOf('"', 1);
                if (end < 0)
                    end = line.Length;
                word = line.Substring(1, end - 1);
                end = Math.Min(end + 1, line.Length);
            }
            else
            {
                end = 0;
                while (end < line.Length && !char.IsWhiteSpace(line[end]))
                    end++;
                word = line.Substring(0, end);
            }
            rest = line.Substring(end);
            return word;
        }

        static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
        }
    }
}
