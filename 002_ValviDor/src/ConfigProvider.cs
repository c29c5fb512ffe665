using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Holds the XML configs the game hall downloads. DownloadConfig asks TSDK for one file; when TSDK
/// reports it downloaded (RspDownloadCfgEnd), the file is read from DownloadFolder and replaces the
/// config of its type, and OnConfigFileReloaded is raised.
/// </summary>
public class ConfigProvider
{
    public class Entry
    {
        public string FileName { get; private set; }
        public ushort StuffID { get; private set; }
        public Type ConfigType { get; private set; }

        public Entry(Type configType, string fileName, ushort stuffID)
        {
            ConfigType = configType;
            FileName = fileName;
            StuffID = stuffID;
        }
    }

    /// <summary>
    /// Every config file, its name and stuff ID. The files ship in 002_ValviDor/Config/.
    /// </summary>
    public static readonly Entry[] Entries = new Entry[] {
        new Entry(typeof(IOSPrivateConfig), "PrivateConfig.xml", 1),
        new Entry(typeof(Config.Match.Root), "MatchConfig.xml", 2),
        new Entry(typeof(StoreConfig), "StoreConfig.xml", 3),
        new Entry(typeof(MissionConfig), "MissionConfig.xml", 4),
    };

    /// <summary>
    /// Where the game hall puts the files it downloads.
    /// </summary>
    public static string DownloadFolder
    {
        get { return Path.Combine(DirectoryTool.persistentDataPath, "Config"); }
    }

    public static event Action<string, ushort> OnConfigFileReloaded;

    private static ConfigProvider instance;

    public static ConfigProvider Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ConfigProvider();
            }
            return instance;
        }
    }

    private Dictionary<Type, object> configs = new Dictionary<Type, object>();

    /// <summary>
    /// Null until the config of this type has been loaded.
    /// </summary>
    public T GetConfig<T>() where T : class
    {
        object config;
        configs.TryGetValue(typeof(T), out config);
        return config as T;
    }

    public Entry GetEntry<T>()
    {
        return Array.Find(Entries, e => e.ConfigType == typeof(T));
    }

    /// <summary>
    /// True once every config has been loaded.
    /// </summary>
    public bool Loaded
    {
        get { return Array.TrueForAll(Entries, e => configs.ContainsKey(e.ConfigType)); }
    }

    public void DownloadConfig(Entry entry)
    {
        // Registered again on each request: the handler stays for every later reply.
        TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgDownloadConfig>(TSDKMessage.TSDKToUnity.RspDownloadCfgEnd, false, OnDownloaded);
        TSDKMessage.U2TMsgDownloadConfig msg = new TSDKMessage.U2TMsgDownloadConfig();
        msg.cmdId = (int)TSDKMessage.UnityToTSDK.DownloadCfgIni;
        msg.shStuffID = entry.StuffID;
        msg.szFileName = TSDKWrapper.GetBytes(entry.FileName, 128);
        Logger.Log("ConfigProvider: download {0} ({1})", entry.FileName, entry.StuffID);
        TSDKWrapper.Instance.OnTSDKMessage(msg);
    }

    private void OnDownloaded(int len, TSDKMessage.T2UMsgDownloadConfig msg)
    {
        string fileName = TSDKWrapper.GetString(msg.szFileName);
        Entry entry = Array.Find(Entries, e => e.FileName == fileName && e.StuffID == msg.shStuffID);
        if (entry == null)
        {
            Logger.Log("ConfigProvider: unknown config {0} ({1})", fileName, msg.shStuffID);
            return;
        }
        try
        {
            object config;
            XmlSerializer deserializer = new XmlSerializer(entry.ConfigType);
            using (XmlReader reader = XmlReader.Create(Path.Combine(DownloadFolder, fileName), new XmlReaderSettings { XmlResolver = null }))
            {
                config = deserializer.Deserialize(reader);
            }
            Config.Match.Root matches = config as Config.Match.Root;
            if (matches != null)
            {
                matches.FilterMatches();
                matches.DispatchMatchesByType();
            }
            configs[entry.ConfigType] = config;
        }
        catch (Exception e)
        {
            Logger.Log("ConfigProvider: failed to load {0} ({1})", fileName, e.Message);
            return;
        }
        Logger.Log("ConfigProvider: loaded {0} ({1})", fileName, msg.shStuffID);
        if (OnConfigFileReloaded != null)
        {
            OnConfigFileReloaded(fileName, msg.shStuffID);
        }
    }
}
