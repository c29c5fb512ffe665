/*
 * Packs and unpacks protocol messages by reflection over their public instance fields. TdrStruct
 * walks its fields in the order Fields gives: numbers go straight to the ApolloTdr buffers, arrays
 * go through PackArray and UnpackArray, and nested structs and unions recurse through PackValue
 * and UnpackValue. A union field's member is chosen by Selector, which reads the field named in
 * [Select] on the same object, and TdrUnion.Member finds the field whose [Case] ids hold that
 * value. Array lengths come from a cached template object per type, not from the object being
 * packed. The first error stops the walk and is returned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ApolloTdr;

namespace HuanLeGameSo
{
    /// <summary>
    /// Marks a union field: its member is chosen by the value of the named field, which comes earlier
    /// in the same struct.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SelectAttribute : Attribute
    {
        /// <summary>
        /// Looked up by name with GetField on the runtime type, so it must name a public instance
        /// field.
        /// </summary>
        public readonly string Selector;
        public SelectAttribute(string selector) { Selector = selector; }
    }

    /// <summary>Marks a union member with the selector values that choose it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CaseAttribute : Attribute
    {
        public readonly long[] Ids;
        public CaseAttribute(params object[] ids)
        {
            // Convert.ToInt64 lets enum constants of any underlying type and plain integers be
            // compared with the long selector; several ids can share one member, as UTLVValue's
            // card records do.
            Ids = Array.ConvertAll(ids, id => Convert.ToInt64(id));
        }
    }

    /// <summary>
    /// Shared pack/unpack of the protocol's structs. The public fields go on the wire in declared order:
    /// numbers at their own size, arrays always at the length a new object is given (missing entries
    /// count as zero, a longer array is an error), nested structs in place, and a union as the one
    /// member its selector picks. The constructor creates the nested structs, unions and array entries,
    /// so the callers can fill a new message at once.
    /// </summary>
    public abstract class TdrStruct
    {
        /// <summary>
        /// Keyed by runtime type and filled once per type; both caches are shared across threads,
        /// so every access goes through a lock.
        /// </summary>
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, object> templates = new Dictionary<Type, object>();

        protected TdrStruct()
        {
            // In C#, a derived class's field initializers run before this base constructor, so the
            // declared arrays already exist here and only their null slots need filling.
            foreach (FieldInfo f in Fields(GetType()))
            {
                Type t = f.FieldType;
                // Value-type arrays are already zeroed; an array field left null stays null.
                if (t.IsArray && !t.GetElementType().IsValueType)
                {
                    Array a = (Array)f.GetValue(this);
                    for (int i = 0; a != null && i < a.Length; i++)
                    {
                        if (a.GetValue(i) == null) a.SetValue(Activator.CreateInstance(t.GetElementType()), i);
                    }
                }
                else if (!t.IsValueType && !t.IsArray && f.GetValue(this) == null)
                {
                    // Creating the nested object runs its own constructor, so a whole message tree
                    // is built in one step; a union gets its instance here, but its members stay
                    // null until select or unpack.
                    f.SetValue(this, Activator.CreateInstance(t));
                }
            }
        }

        internal static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                FieldInfo[] fs;
                if (!fieldCache.TryGetValue(t, out fs))
                {
                    // A base class's fields come first, then each class's in declared order.
                    List<FieldInfo> all = new List<FieldInfo>();
                    for (Type c = t; c != null; c = c.BaseType)
                    {
                        FieldInfo[] own = c.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                        // GetFields does not promise declared order, so each class's fields are
                        // sorted by metadata token to get it.
                        Array.Sort(own, (x, y) => x.MetadataToken.CompareTo(y.MetadataToken));
                        // Inserting each base's fields at the front gives, for TCMD_REQUEST_ORDER,
                        // nTLVNum, astTLVInfo, iWhoeschair, iCharcard, iNum.
                        all.InsertRange(0, own);
                    }
                    fs = all.ToArray();
                    // The cached array is returned to every caller, so no caller should change it.
                    fieldCache[t] = fs;
                }
                return fs;
            }
        }

        /// <summary>A new object of the type, whose arrays give the declared lengths.</summary>
        internal static object Template(Type t)
        {
            lock (templates)
            {
                object o;
                if (!templates.TryGetValue(t, out o))
                {
                    // One shared instance per type: pack and unpack read array lengths from it,
                    // and PackValue packs it for a null nested value, so it must never be written
                    // to.
                    o = Activator.CreateInstance(t);
                    templates[t] = o;
                }
                return o;
            }
        }

        public TdrError.ErrorType pack(ref byte[] buffer, int size, ref int usedSize, uint cutVer)
        {
            TdrWriteBuf dest = new TdrWriteBuf(ref buffer, size);
            TdrError.ErrorType ret = pack(ref dest, cutVer);
            // Taken from the buffer even when packing failed.
            usedSize = dest.getUsedSize();
            return ret;
        }

        public TdrError.ErrorType unpack(ref byte[] buffer, int size, ref int usedSize, uint cutVer)
        {
            TdrReadBuf src = new TdrReadBuf(ref buffer, size);
            TdrError.ErrorType ret = unpack(ref src, cutVer);
            usedSize = src.getUsedSize();
            return ret;
        }

        public TdrError.ErrorType pack(ref TdrWriteBuf dest, uint cutVer)
        {
            object template = Template(GetType());
            foreach (FieldInfo f in Fields(GetType()))
            {
                TdrError.ErrorType ret;
                if (f.FieldType.IsArray)
                {
                    // The count comes from the template, not the live array, so a field replaced
                    // by a shorter array is padded out to the declared length.
                    ret = PackArray(ref dest, f.FieldType.GetElementType(), (Array)f.GetValue(this), ((Array)f.GetValue(template)).Length, cutVer);
                }
                else
                {
                    // Selector is 0 for fields without [Select], and only unions use it.
                    ret = PackValue(ref dest, f.FieldType, f.GetValue(this), Selector(f), cutVer);
                }
                if (ret != TdrError.ErrorType.TDR_NO_ERROR) return ret;
            }
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        public TdrError.ErrorType unpack(ref TdrReadBuf src, uint cutVer)
        {
            object template = Template(GetType());
            foreach (FieldInfo f in Fields(GetType()))
            {
                TdrError.ErrorType ret;
                object v = f.GetValue(this);
                if (f.FieldType.IsArray)
                {
                    int count = ((Array)f.GetValue(template)).Length;
                    Array a = (Array)v;
                    // An existing array of the right length is filled in place, reusing its struct
                    // entries; otherwise a fresh array of the declared length is read.
                    if (a == null || a.Length != count) a = Array.CreateInstance(f.FieldType.GetElementType(), count);
                    ret = UnpackArray(ref src, a, cutVer);
                    v = a;
                }
                else
                {
                    ret = UnpackValue(ref src, f.FieldType, ref v, Selector(f), cutVer);
                }
                if (ret != TdrError.ErrorType.TDR_NO_ERROR) return ret;
                // A field is stored only after its own read succeeded; fields before it keep their
                // new values, so a failed unpack leaves the object part-filled.
                f.SetValue(this, v);
            }
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        private long Selector(FieldInfo f)
        {
            SelectAttribute s = f.GetCustomAttribute<SelectAttribute>();
            // The selector field's current value is used, which is why it must be declared before
            // the union: during unpack it has already been read by then. Short and int selectors
            // both widen to long.
            return s == null ? 0 : Convert.ToInt64(GetType().GetField(s.Selector).GetValue(this));
        }

        private static TdrError.ErrorType PackArray(ref TdrWriteBuf dest, Type et, Array a, int count, uint cutVer)
        {
            int have = a == null ? 0 : a.Length;
            // More entries than declared cannot fit the fixed wire layout, so this fails before
            // anything of the array is written.
            if (have > count) return TdrError.ErrorType.TDR_ERR_REFER_SURPASS_COUNT;
            // sbyte[] shares byte[]'s layout, so both go as one block.
            if (et == typeof(byte) || et == typeof(sbyte)) return dest.writeBytes((byte[])(object)a, count);
            for (int i = 0; i < count; i++)
            {
                // Example: Cards set to a 3-int array packs those 3 values and then 23 zeros, the
                // usual 104 bytes.
                TdrError.ErrorType ret = PackValue(ref dest, et, i < have ? a.GetValue(i) : null, 0, cutVer);
                if (ret != TdrError.ErrorType.TDR_NO_ERROR) return ret;
            }
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        private static TdrError.ErrorType UnpackArray(ref TdrReadBuf src, Array a, uint cutVer)
        {
            Type et = a.GetType().GetElementType();
            // The array's length, settled in unpack, decides how many elements are read.
            if (et == typeof(byte) || et == typeof(sbyte)) return src.readBytes((byte[])(object)a, a.Length);
            for (int i = 0; i < a.Length; i++)
            {
                object v = a.GetValue(i);
                TdrError.ErrorType ret = UnpackValue(ref src, et, ref v, 0, cutVer);
                if (ret != TdrError.ErrorType.TDR_NO_ERROR) return ret;
                a.SetValue(v, i);
            }
            return TdrError.ErrorType.TDR_NO_ERROR;
        }

        // A null entry packs as zero, or as a new struct.
        internal static TdrError.ErrorType PackValue(ref TdrWriteBuf dest, Type t, object v, long selector, uint cutVer)
        {
            if (t.IsEnum) t = Enum.GetUnderlyingType(t);
            if (t == typeof(int)) return dest.writeInt32(Convert.ToInt32(v));
            if (t == typeof(uint)) return dest.writeUInt32(Convert.ToUInt32(v));
            if (t == typeof(short)) return dest.writeInt16(Convert.ToInt16(v));
            if (t == typeof(ushort)) return dest.writeUInt16(Convert.ToUInt16(v));
            if (t == typeof(long)) return dest.writeInt64(Convert.ToInt64(v));
            if (t == typeof(ulong)) return dest.writeUInt64(Convert.ToUInt64(v));
            if (t == typeof(sbyte)) return dest.writeInt8(Convert.ToSByte(v));
            if (t == typeof(byte)) return dest.writeUInt8(Convert.ToByte(v));
            if (t == typeof(float)) return dest.writeFloat(Convert.ToSingle(v));
            if (t == typeof(double)) return dest.writeDouble(Convert.ToDouble(v));
            // Unions take the selector passed down from the owning struct; everything else is
            // packed as a TdrStruct, and a null one as its type's template.
            if (typeof(TdrUnion).IsAssignableFrom(t))
                return ((TdrUnion)(v ?? Template(t))).pack(selector, ref dest, cutVer);
            return ((TdrStruct)(v ?? Template(t))).pack(ref dest, cutVer);
        }

        internal static TdrError.ErrorType UnpackValue(ref TdrReadBuf src, Type t, ref object v, long selector, uint cutVer)
        {
            Type et = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
            TdrError.ErrorType ret;
            if (et == typeof(int)) { int x = 0; ret = src.readInt32(ref x); v = x; }
            else if (et == typeof(uint)) { uint x = 0; ret = src.readUInt32(ref x); v = x; }
            else if (et == typeof(short)) { short x = 0; ret = src.readInt16(ref x); v = x; }
            else if (et == typeof(ushort)) { ushort x = 0; ret = src.readUInt16(ref x); v = x; }
            else if (et == typeof(long)) { long x = 0; ret = src.readInt64(ref x); v = x; }
            else if (et == typeof(ulong)) { ulong x = 0; ret = src.readUInt64(ref x); v = x; }
            else if (et == typeof(sbyte)) { sbyte x = 0; ret = src.readInt8(ref x); v = x; }
            else if (et == typeof(byte)) { byte x = 0; ret = src.readUInt8(ref x); v = x; }
            else if (et == typeof(float)) { float x = 0; ret = src.readFloat(ref x); v = x; }
            else if (et == typeof(double)) { double x = 0; ret = src.readDouble(ref x); v = x; }
            else
            {
                // A missing nested object is created first, and its constructor creates its own
                // children before it is filled.
                if (v == null) v = Activator.CreateInstance(t);
                if (v is TdrUnion) return ((TdrUnion)v).unpack(selector, ref src, cutVer);
                return ((TdrStruct)v).unpack(ref src, cutVer);
            }
            // Re-boxing as the enum type gives the value the field's own type before the caller
            // stores it.
            if (t.IsEnum && ret == TdrError.ErrorType.TDR_NO_ERROR) v = Enum.ToObject(t, v);
            return ret;
        }
    }

    /// <summary>
    /// A union: only the member whose [Case] matches the selector goes on the wire. A selector that
    /// matches no member packs nothing (an unused TLV entry, or a message without a body).
    /// </summary>
    public abstract class TdrUnion
    {
        private FieldInfo Member(long selector)
        {
            foreach (FieldInfo f in TdrStruct.Fields(GetType()))
            {
                CaseAttribute c = f.GetCustomAttribute<CaseAttribute>();
                // Fields are checked in declared order, so if two members list the same id, the
                // first one wins.
                if (c != null && Array.IndexOf(c.Ids, selector) >= 0) return f;
            }
            return null;
        }

        /// <summary>The member the selector picks (created when it is still null), or null for none.</summary>
        public object select(long selector)
        {
            FieldInfo f = Member(selector);
            // An id with no member gives null, so callers must check before casting.
            if (f == null) return null;
            object v = f.GetValue(this);
            if (v == null)
            {
                // Members start null because TdrStruct's constructor does not reach inside unions;
                // this creates the chosen one so that a caller can fill it.
                v = Activator.CreateInstance(f.FieldType);
                f.SetValue(this, v);
            }
            return v;
        }

        public TdrError.ErrorType pack(long selector, ref TdrWriteBuf dest, uint cutVer)
        {
            FieldInfo f = Member(selector);
            // No member for the selector writes no bytes; for SoReqMsgTV that leaves only the 4
            // bytes of iType.
            if (f == null) return TdrError.ErrorType.TDR_NO_ERROR;
            // A null member packs as its type's template, so an unfilled body still takes its full
            // length.
            return TdrStruct.PackValue(ref dest, f.FieldType, f.GetValue(this), 0, cutVer);
        }

        public TdrError.ErrorType unpack(long selector, ref TdrReadBuf src, uint cutVer)
        {
            FieldInfo f = Member(selector);
            if (f == null) return TdrError.ErrorType.TDR_NO_ERROR;
            object v = f.GetValue(this);
            TdrError.ErrorType ret = TdrStruct.UnpackValue(ref src, f.FieldType, ref v, 0, cutVer);
            // The member is replaced only on success; a selector matching nothing leaves every
            // member as it was.
            if (ret == TdrError.ErrorType.TDR_NO_ERROR) f.SetValue(this, v);
            return ret;
        }
    }
}
