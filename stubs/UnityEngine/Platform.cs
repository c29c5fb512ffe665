// Stand-in for Unity's Android bridge (AndroidJavaClass/Object), Network.player and Resources.
// Java calls are logged and answer default values on every platform; Resources.Load answers blank placeholder assets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        /// <summary>
        /// The arguments are ignored and no Java object is made, unlike Unity, which passes them to
        /// the Java constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        T Answer<T>(string methodName, object[] args)
        {
            Debug.Log("[android] " + className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(className + "." + methodName);
            return default(T);
        }

        public void Call(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Answer<object>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, null); }

        /// <summary>
        /// Empty here, where Unity releases the reference it holds to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public struct NetworkPlayer
    {
        // The device's own address (the loopback).
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }

    public static class Resources
    {
        // A path under one of these folders holds assets the code casts to that type.
        static readonly KeyValuePair<string, Type>[] folders =
        {
            new KeyValuePair<string, Type>("Textures/", typeof(Texture2D)),
            new KeyValuePair<string, Type>("Sound/", typeof(AudioClip)),
        };

        public static Object Load(string path)
        {
            foreach (KeyValuePair<string, Type> f in folders)
                if (path.StartsWith(f.Key, StringComparison.Ordinal))
                    return World.LoadAsset(path, f.Value);
            return World.LoadAsset(path, typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(Component).IsAssignableFrom(typeof(T)))
                return ((GameObject)World.LoadAsset(path, typeof(GameObject))).GetComponent<T>();
            return World.LoadAsset(path, typeof(T)) as T;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here, unlike Unity, which frees the assets that nothing
            // references any more.
            return new AsyncOperation();
        }
    }
}
