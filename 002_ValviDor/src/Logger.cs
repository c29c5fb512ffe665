using UnityEngine;

/// <summary>
/// The project's log: every line goes to Debug.Log. Text given without arguments is written as it
/// is, so braces in it need no escaping.
/// </summary>
public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(string format, params object[] args)
    {
        Debug.Log(args == null || args.Length == 0 ? format : string.Format(format, args));
    }
}
