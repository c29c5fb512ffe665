// Stand-in for UnityEngine.Object: the base of every engine object (destroyed objects compare equal to null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsAlive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive || !bAlive)
                return aAlive == bAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && !IsAlive(this));
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                World.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyObject(Object obj, float t)
        {
            Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
                World.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The second argument is ignored here, unlike Unity, which refuses to destroy an asset
            // unless it is true.
            DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsAlive(go))
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in World.FindAll(type, false))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in World.FindAll(typeof(T), false))
                list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            // An array of the asked type, as Unity's (callers cast it with "as GameObject[]").
            List<Object> found = new List<Object>(World.FindAll(type, false));
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static Object Instantiate(Object original)
        {
            return World.Instantiate(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)World.Instantiate(original);
        }
    }
}
