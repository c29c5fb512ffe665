// Stand-in helper for the native TSDK library and server: fills message objects (TSDK structs,
// HuanLeGameSo classes) from the rules file's JSON and prints them back, by reflection over public fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;

namespace TSDKNative
{
    public static class JsonFill
    {
        /// <summary>Sets the public fields named by the JSON object's properties. A boxed struct is changed in its box.</summary>
        public static void Fill(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("expected a JSON object for " + target.GetType().Name);
            foreach (JsonProperty p in e.EnumerateObject())
                FillField(target, p.Name, p.Value);
        }

        public static void FillField(object target, string name, JsonElement value)
        {
            Type t = target.GetType();
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance)
                ?? t.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (f == null)
                throw new ArgumentException(t.Name + " has no field " + name);
            SetField(f, target, Convert(f.FieldType, GetField(f, target), value, SizeConst(f)));
        }

        /// <summary>A new value of type t from JSON; a struct's fixed-size buffers are allocated first.</summary>
        public static object Create(Type t, JsonElement e)
        {
            return Convert(t, null, e, 0);
        }

        // A Pack=1 struct without references keeps its packed layout in managed memory too, and
        // FieldInfo.GetValue/SetValue fault (bus error) on its misaligned fields on ARM64; code
        // the JIT compiles (ldfld/stfld through the unboxed struct) reads and writes them fine.
        static readonly Dictionary<FieldInfo, Func<object, object>> getters = new Dictionary<FieldInfo, Func<object, object>>();
        static readonly Dictionary<FieldInfo, Action<object, object>> setters = new Dictionary<FieldInfo, Action<object, object>>();

        static object GetField(FieldInfo f, object o)
        {
            if (!f.DeclaringType.IsValueType) return f.GetValue(o);
            Func<object, object> get;
            if (!getters.TryGetValue(f, out get))
            {
                var dm = new System.Reflection.Emit.DynamicMethod("get_" + f.Name, typeof(object), new[] { typeof(object) }, f.DeclaringType.Module, true);
                var il = dm.GetILGenerator();
                il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                il.Emit(System.Reflection.Emit.OpCodes.Unbox, f.DeclaringType);
                il.Emit(System.Reflection.Emit.OpCodes.Ldfld, f);
                if (f.FieldType.IsValueType) il.Emit(System.Reflection.Emit.OpCodes.Box, f.FieldType);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                getters[f] = get = (Func<object, object>)dm.CreateDelegate(typeof(Func<object, object>));
            }
            return get(o);
        }

        static void SetField(FieldInfo f, object o, object value)
        {
            if (!f.DeclaringType.IsValueType) { f.SetValue(o, value); return; }
            Action<object, object> set;
            if (!setters.TryGetValue(f, out set))
            {
                var dm = new System.Reflection.Emit.DynamicMethod("set_" + f.Name, null, new[] { typeof(object), typeof(object) }, f.DeclaringType.Module, true);
                var il = dm.GetILGenerator();
                il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                il.Emit(System.Reflection.Emit.OpCodes.Unbox, f.DeclaringType);
                il.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                il.Emit(f.FieldType.IsValueType ? System.Reflection.Emit.OpCodes.Unbox_Any : System.Reflection.Emit.OpCodes.Castclass, f.FieldType);
                il.Emit(System.Reflection.Emit.OpCodes.Stfld, f);
                il.Emit(System.Reflection.Emit.OpCodes.Ret);
                setters[f] = set = (Action<object, object>)dm.CreateDelegate(typeof(Action<object, object>));
            }
            set(o, value);
        }

        static int SizeConst(FieldInfo f)
        {
            MarshalAsAttribute m = f.GetCustomAttribute<MarshalAsAttribute>();
            return m != null ? m.SizeConst : 0;
        }

        // A struct's null fixed-size buffers get their declared length, as marshalling needs them.
        static object AllocBuffers(object o)
        {
            Type t = o.GetType();
            if (!t.IsValueType) return o;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                int n = SizeConst(f);
                if (!f.FieldType.IsArray || n <= 0 || GetField(f, o) != null) continue;
                Type et = f.FieldType.GetElementType();
                Array a = Array.CreateInstance(et, n);
                if (et.IsValueType && !et.IsPrimitive && !et.IsEnum)
                    for (int i = 0; i < n; i++) a.SetValue(AllocBuffers(Activator.CreateInstance(et)), i);
                SetField(f, o, a);
            }
            return o;
        }

        static object Convert(Type t, object existing, JsonElement e, int size)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string))
                return e.GetString();
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                    return Enum.Parse(t, e.GetString());
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive)
            {
                if (t == typeof(bool))
                    return e.ValueKind == JsonValueKind.Number ? e.GetInt64() != 0 : e.GetBoolean();
                if (t == typeof(float) || t == typeof(double))
                    return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
                if (t == typeof(ulong))
                    return e.GetUInt64();
                // Unchecked, so a negative number can fill an unsigned field as the server would send it.
                long v = e.GetInt64();
                if (t == typeof(int)) return (int)v;
                if (t == typeof(uint)) return (uint)v;
                if (t == typeof(short)) return (short)v;
                if (t == typeof(ushort)) return (ushort)v;
                if (t == typeof(byte)) return (byte)v;
                if (t == typeof(sbyte)) return (sbyte)v;
                if (t == typeof(char)) return (char)v;
                return v;
            }
            if (t.IsArray)
                return FillArray(t.GetElementType(), (Array)existing, e, size);
            if (e.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("expected a JSON object for " + t.Name);
            object o = AllocBuffers(existing ?? Activator.CreateInstance(t));
            Fill(o, e);
            return o;
        }

        static Array FillArray(Type et, Array a, JsonElement e, int size)
        {
            if (e.ValueKind == JsonValueKind.String && (et == typeof(byte) || et == typeof(sbyte)))
            {
                byte[] text = Encoding.UTF8.GetBytes(e.GetString());
                if (a == null)
                    a = Array.CreateInstance(et, size > 0 ? size : text.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    byte b = i < text.Length ? text[i] : (byte)0;
                    a.SetValue(et == typeof(byte) ? (object)b : (object)(sbyte)b, i);
                }
                return a;
            }
            if (e.ValueKind != JsonValueKind.Array)
                throw new ArgumentException("expected a JSON array or string for " + et.Name + "[]");
            int n = e.GetArrayLength();
            if (a == null)
                a = Array.CreateInstance(et, size > 0 ? size : n);
            if (n > a.Length)
                throw new ArgumentException(n + " values for an array of " + a.Length);
            int k = 0;
            foreach (JsonElement item in e.EnumerateArray())
            {
                a.SetValue(Convert(et, a.GetValue(k), item, 0), k);
                k++;
            }
            return a;
        }

        /// <summary>The public fields as "{name: value, ...}": null fields are left out, trailing empty array
        /// entries are cut, byte buffers print as text up to the first NUL.</summary>
        public static string Describe(object o)
        {
            var sb = new StringBuilder();
            Write(sb, o);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object o)
        {
            if (o == null) { sb.Append("null"); return; }
            Type t = o.GetType();
            if (o is string s) { sb.Append('"').Append(s).Append('"'); return; }
            if (o is byte[] bytes)
            {
                sb.Append('"').Append(TSDKWrapper.GetString(bytes)).Append('"');
                return;
            }
            if (t.IsEnum || t.IsPrimitive)
            {
                sb.Append(System.Convert.ToString(o, CultureInfo.InvariantCulture));
                return;
            }
            if (o is Array a)
            {
                int n = a.Length;
                while (n > 0 && IsEmpty(a.GetValue(n - 1))) n--;
                sb.Append('[');
                for (int i = 0; i < n; i++)
                {
                    if (i > 0) sb.Append(", ");
                    Write(sb, a.GetValue(i));
                }
                sb.Append(']');
                return;
            }
            sb.Append('{');
            bool first = true;
            // Of a union only the members in use are shown.
            bool union = o is HuanLeGameSo.TdrUnion;
            foreach (FieldInfo f in Fields(t))
            {
                object v = GetField(f, o);
                if (v == null || union && IsEmpty(v)) continue;
                if (!first) sb.Append(", ");
                first = false;
                sb.Append(f.Name).Append(": ");
                Write(sb, v);
            }
            sb.Append('}');
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var all = new List<FieldInfo>();
            for (Type c = t; c != null; c = c.BaseType)
            {
                FieldInfo[] own = c.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                Array.Sort(own, (x, y) => x.MetadataToken.CompareTo(y.MetadataToken));
                all.InsertRange(0, own);
            }
            return all;
        }

        static bool IsEmpty(object v)
        {
            if (v == null) return true;
            Type t = v.GetType();
            if (t.IsEnum || t.IsPrimitive) return System.Convert.ToDouble(v, CultureInfo.InvariantCulture) == 0;
            if (v is string s) return s.Length == 0;
            if (v is Array a)
            {
                foreach (object x in a) if (!IsEmpty(x)) return false;
                return true;
            }
            foreach (FieldInfo f in Fields(t))
                if (!IsEmpty(GetField(f, v))) return false;
            return true;
        }
    }
}
