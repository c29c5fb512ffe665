/*
 * Stores the log configuration path in PlayerPrefs under "LogConfigPath" each time LocalStorage
 * raises LogConfigNotified. It also saves and reads a second path under "PossibleLogConfigPath".
 * The getters return "-" unless a caller passes another default.
 */
using UnityEngine;

public static class SerializeCFGPath
{
    /// <summary>
    /// A static constructor runs on the first access to any member of this class. So the handler is
    /// only attached once something touches SerializeCFGPath, for example a GetWhiteListPath call.
    /// </summary>
    static SerializeCFGPath()
    {
        LocalStorage.LogConfigNotified += SerializeWhiteListPath;
    }

    private static void SerializeWhiteListPath()
    {
        string path = LocalStorage.LogCfgPath;

        // An empty path leaves any previously stored value in place.
        if (string.IsNullOrEmpty(path))
        {
            // No way to serialize an empty config.
            return;
        }

        try
        {
            PlayerPrefs.SetString("LogConfigPath", LocalStorage.LogCfgPath);
        }
        catch (PlayerPrefsException e)
        {
            Logger.Log("WHITELIST Failed:" + e.ToString());

            // The failure is logged and an alert is shown whose callback does nothing.
            Alert.ShowAlert("白名单序列化错误！", () =>
            {
            }, null, AlertType.NORMAL);
        }

    }

    public static string GetWhiteListPath(string defaultPath = "-")
    {
        // Returns defaultPath when the key has never been written.
        string path = PlayerPrefs.GetString("LogConfigPath", defaultPath);

        return path;
    }

    public static void SetPossibleWhiteListPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            // No way to serialize an empty config.
            return;
        }

        try
        {
            PlayerPrefs.SetString("PossibleLogConfigPath", path);
        }
        catch (PlayerPrefsException e)
        {
            Logger.Log("WHITELIST(possible) Failed:" + e.ToString());
        }
    }

    public static string GetPossibleWhiteListPath(string defaultPath = "-")
    {
        string path = PlayerPrefs.GetString("PossibleLogConfigPath", defaultPath);

        return path;
    }
}
