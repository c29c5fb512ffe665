using System;

/// <summary>
/// A dotted client version such as "2.9.23". Missing parts count as 0, so "2.9" equals "2.9.0";
/// text that is not dotted non-negative numbers throws FormatException (null throws
/// ArgumentNullException).
/// </summary>
public class Ver0 : IComparable<Ver0>
{
    private readonly int[] parts;

    public static Ver0 Current
    {
        get { return new Ver0(CurrentBundleVersion.VERSION); }
    }

    public Ver0(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }
        string[] items = text.Trim().Split('.');
        parts = new int[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            parts[i] = int.Parse(items[i], System.Globalization.NumberStyles.None);
        }
    }

    /// <summary>
    /// The first three parts as one number, two digits each after the first: 2.9.23 gives 20923.
    /// </summary>
    public int VersionCode
    {
        get { return Part(0) * 10000 + Part(1) * 100 + Part(2); }
    }

    private int Part(int index)
    {
        return index < parts.Length ? parts[index] : 0;
    }

    public int CompareTo(Ver0 other)
    {
        int count = Math.Max(parts.Length, other.parts.Length);
        for (int i = 0; i < count; i++)
        {
            int c = Part(i).CompareTo(other.Part(i));
            if (c != 0)
            {
                return c;
            }
        }
        return 0;
    }

    public override bool Equals(object obj)
    {
        var other = obj as Ver0;
        return !ReferenceEquals(other, null) && CompareTo(other) == 0;
    }

    public override int GetHashCode()
    {
        return VersionCode;
    }

    public override string ToString()
    {
        return string.Join(".", Array.ConvertAll(parts, p => p.ToString()));
    }

    public static bool operator ==(Ver0 a, Ver0 b)
    {
        return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
    }

    public static bool operator !=(Ver0 a, Ver0 b) { return !(a == b); }
    public static bool operator <(Ver0 a, Ver0 b) { return a.CompareTo(b) < 0; }
    public static bool operator >(Ver0 a, Ver0 b) { return a.CompareTo(b) > 0; }
    public static bool operator <=(Ver0 a, Ver0 b) { return a.CompareTo(b) <= 0; }
    public static bool operator >=(Ver0 a, Ver0 b) { return a.CompareTo(b) >= 0; }
}
