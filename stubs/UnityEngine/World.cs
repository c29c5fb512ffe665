// The engine's player loop behind the stand-in: object lifetime, messages by name, frames on a virtual clock,
// coroutines, Invoke, deferred Destroy and LoadLevel, placeholders and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        /// <summary>
        /// Every frame moves the virtual clock on by exactly this step, 30 frames to a second of
        /// game time, so waits and delays come out the same on every run; in Unity the time between
        /// frames follows the real clock and varies.
        /// </summary>
        internal const float Step = 1f / 30f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static double time;
        internal static int frame;
        internal static int deferSync;

        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static int loadedLevel = -1;
        internal static string pendingLevel;

        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string name;
            internal double due;
            internal float repeat;
            internal int frameAdded;
        }

        internal static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
                MarkDestroyed(go);
            roots.Clear();
            time = 0;
            frame = 0;
            deferSync = 0;
            scenes.Clear();
            prefabs.Clear();
            assets.Clear();
            loadedLevel = -1;
            pendingLevel = null;
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Input.pending.Clear();
            Input.down.Clear();
            // Seeding with 0 on every reset makes random values repeat from run to run, whereas
            // Unity's generator starts from a different seed each time the player starts.
            Random.rng = new System.Random(0);
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            (Type, string, int) key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
            methodCache[key] = found;
            return found;
        }

        // Calls a method by name the way Unity sends a message; an exception is logged, as the player does.
        internal static object Invoke(Component target, string name, object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null && args.Length > 0)
            {
                m = FindMethod(target.GetType(), name, 0);
                args = new object[0];
            }
            if (m == null)
                return null;
            return Call(target, m, args);
        }

        static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                LogException(e);
            }
            return null;
        }

        internal static void LogException(Exception e)
        {
            string trace = e.StackTrace ?? "";
            int nl = trace.IndexOf('\n');
            // Only the type, the message and the first stack-trace line go out, as one line on
            // Host.Out; Unity's player logs the full stack trace.
            Host.Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + (nl > 0 ? trace.Substring(0, nl) : trace).Trim());
        }

        internal static void Message(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name, 0);
            if (m != null)
                Call(c, m, new object[0]);
        }

        // ---- activation ----

        internal static void Sync(Component c)
        {
            if (deferSync > 0 || c.destroyed)
                return;
            GameObject go = c.go;
            if (go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Message(c, "Awake");
            }
            Behaviour b = c as Behaviour;
            if (b == null || c.destroyed)
                return;
            bool want = go.activeInHierarchy && b.enabledField;
            if (want && !c.enabledNotified)
            {
                c.enabledNotified = true;
                Message(c, "OnEnable");
            }
            else if (!want && c.enabledNotified)
            {
                c.enabledNotified = false;
                Message(c, "OnDisable");
            }
            if (!go.activeInHierarchy && b is MonoBehaviour mb)
                StopCoroutines(mb, x => true);
        }

        internal static void SyncTree(GameObject go)
        {
            if (deferSync > 0)
                return;
            foreach (Component c in go.components.ToArray())
                Sync(c);
            foreach (Transform child in go.t.children.ToArray())
                SyncTree(child.go);
        }

        // ---- components, placeholders, serialized fields ----

        internal static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(Transform);
        }

        static int fillDepth;

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!CanAdd(type))
            {
                Debug.LogError("AddComponent: " + type.Name + " can't be added");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (go.placeholder && fillDepth < 4)
            {
                fillDepth++;
                try { Fill(c, go, 0); }
                finally { fillDepth--; }
            }
            Sync(c);
            return c;
        }

        internal static GameObject Placeholder(string name, Transform parent)
        {
            GameObject go = new GameObject(name, parent, true, parent != null && parent.go.asset);
            SyncTree(go);
            return go;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool hidden = false)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!hidden && f.IsDefined(typeof(HideInInspector), true)))
                        continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        yield return f;
                }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
        }

        // An array or list of arrays or lists is not serialized.
        static bool IsSerializableType(Type t, bool element = false)
        {
            if (t.IsArray)
                return !element && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !element && IsSerializableType(t.GetGenericArguments()[0], true);
            // A value type counts only if it is primitive or an enum or is declared in the
            // UnityEngine namespace, so a [Serializable] struct of the game's own is neither
            // filled nor copied by Instantiate, whereas Unity serializes such structs.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == "UnityEngine") || IsSerializableClass(t);
        }

        // Unity fills serialized fields from the scene or prefab; a placeholder gives each null engine-object
        // field a child named after it carrying that type, and empty arrays and lists.
        static void Fill(object target, GameObject go, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (value != null)
                {
                    if (IsSerializableClass(ft) && depth < 4 && !(value is Object))
                        Fill(value, go, depth + 1);
                    continue;
                }
                if (!IsSerializableType(ft))
                    continue;
                if (typeof(Object).IsAssignableFrom(ft))
                    f.SetValue(target, FieldObject(ft, f.Name, go));
                else if (ft.IsArray && ft.GetArrayRank() == 1)
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(target, Activator.CreateInstance(ft));
                else if (IsSerializableClass(ft) && depth < 4 && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object inner = Activator.CreateInstance(ft, true);
                    f.SetValue(target, inner);
                    Fill(inner, go, depth + 1);
                }
            }
        }

        static Object FieldObject(Type type, string name, GameObject go)
        {
            if (type == typeof(GameObject) || type == typeof(Transform) || CanAdd(type))
            {
                Transform child = null;
                foreach (Transform c in go.t.children)
                    if (c.go.name == name)
                    {
                        child = c;
                        break;
                    }
                if (child == null)
                    child = Placeholder(name, go.t).t;
                if (type == typeof(GameObject))
                    return child.go;
                if (type == typeof(Transform))
                    return child;
                return child.go.Existing(type) ?? AddComponent(child.go, type);
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
                return new Texture2D(2, 2) { name = name };
            if (type == typeof(AudioClip))
                return new AudioClip { name = name };
            return null;
        }

        // ---- lookups ----

        internal static IEnumerable<GameObject> All(bool includeInactive)
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Tree(root, includeInactive))
                    yield return go;
        }

        static IEnumerable<GameObject> Tree(GameObject go, bool includeInactive)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                yield break;
            yield return go;
            foreach (Transform c in go.t.children.ToArray())
                foreach (GameObject x in Tree(c.go, includeInactive))
                    yield return x;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in All(includeInactive))
            {
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
        }

        internal static GameObject FindActive(string path)
        {
            string trimmed = path.TrimStart('/');
            if (trimmed.Contains("/"))
            {
                int slash = trimmed.IndexOf('/');
                string first = trimmed.Substring(0, slash), rest = trimmed.Substring(slash + 1);
                foreach (GameObject root in roots.ToArray())
                    if (root.name == first && root.activeInHierarchy)
                    {
                        GameObject found = FindPath(root, rest.Split('/'), 0);
                        if (found != null)
                            return found;
                    }
                return null;
            }
            foreach (GameObject go in All(false))
                if (go.name == trimmed)
                    return go;
            return null;
        }

        internal static GameObject FindPath(GameObject go, string[] segments, int index)
        {
            if (index == segments.Length)
                return go;
            foreach (Transform c in go.t.children.ToArray())
                if (c.go.name == segments[index] && c.go.activeInHierarchy)
                {
                    GameObject found = FindPath(c.go, segments, index + 1);
                    if (found != null)
                        return found;
                }
            return null;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, double due)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, due));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                MarkDying(go);
                SyncTree(go);
                SendDestroy(go);
                if (go.t.parentT != null)
                    go.t.parentT.children.Remove(go.t);
                else
                    roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour && c.enabledNotified)
                {
                    c.enabledNotified = false;
                    Message(c, "OnDisable");
                }
                if (c.awoken)
                    Message(c, "OnDestroy");
                c.go.components.Remove(c);
                Forget(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDying(GameObject go)
        {
            go.dying = true;
            foreach (Transform c in go.t.children)
                MarkDying(c.go);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c.awoken && !c.destroyed)
                    Message(c, "OnDestroy");
            foreach (Transform child in go.t.children.ToArray())
                SendDestroy(child.go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                Forget(c);
            }
            foreach (Transform child in go.t.children)
                MarkDestroyed(child.go);
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (co.owner == owner && !co.done && match(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
        }

        static void Advance(Coroutine co)
        {
            co.waitFor = null;
            co.waitEndOfFrame = false;
            co.waitTime = 0;
            co.waitFrame = 0;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                coroutines.Remove(co);
                // A coroutine waiting on this one goes on in the same frame.
                foreach (Coroutine waiter in coroutines.ToArray())
                    if (waiter.waitFor == co && !waiter.done && resuming)
                        Advance(waiter);
                return;
            }
            // Only WaitForSeconds, WaitForEndOfFrame, a Coroutine and a nested IEnumerator get a
            // wait of their own; every other yielded value resumes on the next frame, unlike
            // Unity, where for example an AsyncOperation holds the coroutine until the operation
            // completes.
            object y = co.routine.Current;
            if (y is WaitForSeconds w)
                co.waitTime = time + w.seconds - 1e-6;
            else if (y is WaitForEndOfFrame)
                co.waitEndOfFrame = true;
            else if (y is Coroutine other)
                co.waitFor = other;
            else if (y is IEnumerator nested)
                co.waitFor = StartCoroutine(co.owner, nested, null);
            else
                co.waitFrame = frame + 1;
        }

        static bool resuming;

        static void RunCoroutines(bool endOfFrame)
        {
            resuming = true;
            try { ResumeCoroutines(endOfFrame); }
            finally { resuming = false; }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.waitEndOfFrame != endOfFrame || !IsAlive(co.owner))
                    continue;
                if (!endOfFrame && (frame < co.waitFrame || time < co.waitTime || (co.waitFor != null && !co.waitFor.done)))
                    continue;
                Advance(co);
            }
        }

        static bool IsAlive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
        {
            if (FindMethod(owner.GetType(), name, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = owner, name = name, due = time + delay - 1e-6, repeat = repeat, frameAdded = frame });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return invokes.Exists(i => i.owner == owner && (name == null || i.name == name));
        }

        static void RunInvokes()
        {
            while (true)
            {
                InvokeEntry next = null;
                foreach (InvokeEntry i in invokes)
                    if (i.due <= time && i.frameAdded < frame && (next == null || i.due < next.due))
                        next = i;
                if (next == null)
                    return;
                if (next.repeat > 0f)
                    next.due += next.repeat;
                else
                    invokes.Remove(next);
                if (IsAlive(next.owner))
                    Message(next.owner, next.name);
                else
                    invokes.Remove(next);
            }
        }

        // ---- frames ----

        internal static void Frame()
        {
            frame++;
            time += Step;
            Input.down = Input.pending;
            Input.pending = new HashSet<KeyCode>();

            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
                CollectLive(root, live);
            foreach (MonoBehaviour mb in live)
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            // Only Start and Update are sent each frame; FixedUpdate, LateUpdate, OnGUI and
            // Unity's other per-frame messages are never called, so code in them does not run
            // here.
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                    Message(mb, "Update");

            RunInvokes();
            RunCoroutines(false);
            RunCoroutines(true);

            foreach (KeyValuePair<Object, double> d in destroyQueue.ToArray())
                if (d.Value <= time + 1e-6)
                {
                    destroyQueue.Remove(d);
                    if (IsAlive(d.Key))
                        DestroyNow(d.Key);
                }

            if (pendingLevel != null)
                LoadScene(pendingLevel);
        }

        static void CollectLive(GameObject go, List<MonoBehaviour> live)
        {
            if (go.destroyed || !go.active)
                return;
            foreach (Component c in go.components)
                if (c is MonoBehaviour mb && mb.enabledField && c.enabledNotified)
                    live.Add(mb);
            foreach (Transform child in go.t.children)
                CollectLive(child.go, live);
        }

        // ---- scenes and assets ----

        internal static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        internal static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            pendingLevel = name;
            foreach (GameObject root in roots.ToArray())
                if (!root.keepOnLoad)
                    DestroyNow(root);
            Debug.Log("[scene] " + name);
            loadedLevel = index;
            List<GameObject> before = new List<GameObject>(roots);
            deferSync++;
            try
            {
                scenes[index].Value();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                deferSync--;
            }
            foreach (GameObject root in roots.ToArray())
                if (!before.Contains(root))
                    SyncTree(root);
            if (pendingLevel == name)
                pendingLevel = null;
        }

        internal static Object LoadAsset(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (assets.TryGetValue(key, out Object cached) && IsAlive(cached))
                return cached;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset = null;
            // Any path gives an asset of the asked-for kind: a new GameObject named after the last
            // path segment, with the registered prefab components if there are any, or a 2x2
            // texture, or an AudioClip. A missing resource is therefore never null here, unlike
            // Resources.Load; any other type gives null.
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                GameObject go = new GameObject(name, null, true, true);
                if (prefabs.TryGetValue(path, out Type[] components))
                    foreach (Type t in components)
                        AddComponent(go, t);
                asset = go;
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
                asset = new Texture2D(2, 2) { name = name };
            else if (type == typeof(AudioClip))
                asset = new AudioClip { name = name };
            if (asset != null)
                assets[key] = asset;
            return asset;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject ?? (original as Component)?.go;
            // A null or destroyed original gives null here, whereas Unity's Instantiate throws an
            // ArgumentException.
            if (!IsAlive(src))
                return null;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            deferSync++;
            GameObject clone;
            try
            {
                clone = CloneTree(src, null, map);
                clone.name = src.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Value is Component to && !(to is Transform) && to.go.placeholder && !to.go.strict)
                        Fill(to, to.go, 0);
            }
            finally
            {
                deferSync--;
            }
            SyncTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, parent, src.placeholder, false);
            go.strict = src.strict;
            go.active = src.active;
            go.t.localPosition = src.t.localPosition;
            go.t.localScale = src.t.localScale;
            go.t.localEulerAngles = src.t.localEulerAngles;
            map[src] = go;
            map[src.t] = go.t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = go;
                if (c is Behaviour b)
                    ((Behaviour)copy).enabledField = b.enabledField;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.t.children)
                CloneTree(child.go, go.t, map);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), true))
                if (IsSerializableType(f.FieldType))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (value is Array a && t.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsSerializableClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
