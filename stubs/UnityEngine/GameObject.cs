// Stand-in for UnityEngine.GameObject: a named node with components, an active flag and the placeholder/strict marks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform t;
        internal bool active = true;
        internal bool placeholder;   // scene/prefab stand-in: lookups create what is missing
        internal bool strict;        // lookups on this object create nothing
        internal bool asset;         // a Resources.Load template, not in the scene
        internal bool keepOnLoad;    // DontDestroyOnLoad
        internal bool dying;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null, false, false)
        {
        }

        internal GameObject(string name, Transform parent, bool placeholder, bool asset)
        {
            this.name = name;
            this.placeholder = placeholder;
            this.asset = asset;
            t = new Transform();
            t.go = this;
            components.Add(t);
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }
            else if (!asset)
            {
                World.roots.Add(this);
            }
        }

        public Transform transform { get { return t; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && !dying && !asset && active && (t.parentT == null || t.parentT.go.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
                return;
            active = value;
            World.SyncTree(this);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && IsAlive(c))
                    return c;
            if (placeholder && !strict && World.CanAdd(type))
                return AddComponent(type);
            return null;
        }

        internal Component Existing(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && IsAlive(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T x && IsAlive(c))
                    list.Add(x);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (T x in Collect<T>(this, includeInactive))
                return x;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return new List<T>(Collect<T>(this, includeInactive)).ToArray();
        }

        static IEnumerable<T> Collect<T>(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.asset)
                yield break;
            if (!includeInactive && go.asset && !go.active)
                yield break;
            foreach (Component c in go.components.ToArray())
                if (c is T x && IsAlive(c))
                    yield return x;
            foreach (Transform child in go.t.children.ToArray())
                foreach (T x in Collect<T>(child.go, includeInactive))
                    yield return x;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform p = t; p != null; p = p.parentT)
            {
                if (!p.go.activeInHierarchy && !p.go.asset)
                    continue;
                foreach (Component c in p.go.components)
                    if (c is T x && IsAlive(c))
                        return x;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            return World.AddComponent(this, type);
        }

        public static GameObject Find(string name)
        {
            return World.FindActive(name);
        }
    }
}
