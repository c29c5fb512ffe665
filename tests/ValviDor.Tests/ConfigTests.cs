using System;
using System.IO;
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    static void Start()
    {
        Host.Reset();
        Host.DataPath = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));
        Program.Register();
        Native.Install(null);
    }

    static void DownloadAll()
    {
        foreach (ConfigProvider.Entry entry in ConfigProvider.Entries)
        {
            ConfigProvider.Instance.DownloadConfig(entry);
        }
        Host.Wait(0.5f);
    }

    [Fact]
    public void ShippedConfigsDownloadThroughTheGameHallAndGiveRoomsMatchesAndGoods()
    {
        Start();
        LoginManager.CurrentPlatform = Apollo.ApolloPlatform.QQ;
        string reloaded = null;
        Action<string, ushort> onReload = (name, id) => reloaded += name + ";";
        ConfigProvider.OnConfigFileReloaded += onReload;
        try
        {
            DownloadAll();
        }
        finally
        {
            ConfigProvider.OnConfigFileReloaded -= onReload;
        }

        Assert.Contains(Native.Received, line => line.StartsWith("DownloadCfgIni") && line.Contains("MatchConfig.xml"));
        Assert.Equal("PrivateConfig.xml;MatchConfig.xml;StoreConfig.xml;MissionConfig.xml;", reloaded);
        Assert.True(File.Exists(Path.Combine(ConfigProvider.DownloadFolder, "StoreConfig.xml")));

        IOSPrivateConfig mic = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        Assert.Equal(new uint[] { 10243, 11243, 12243, 13243 }, mic.SceneDetailList.Where(s => s.FieldType == 3).Select(s => s.SceneID));
        Assert.Equal("连打-5起", mic.GetSceneName(11243));
        Assert.Equal("好友房", mic.GetSceneName(18243));
        Assert.Equal("欢乐挑战赛", mic.GetSceneName(20243));

        Config.Match.Root matches = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
        Assert.Equal(new uint[] { 24311, 24312 }, matches.OlympicMatch.Select(m => m.ID));
        Assert.Equal(new uint[] { 20243 }, matches.ChallengeMatch.Select(m => m.ID));

        StorePlatformConfig store = ConfigProvider.Instance.GetConfig<StoreConfig>().Config;
        Assert.Equal(new[] { "301", "302", "303" }, store.GetActiveItemSet("tools").Select(g => g.GoodIndex));
        Assert.Equal(3, store.GetActiveItemSet("diamond").Count());
        Assert.Equal("新手教学", ConfigProvider.Instance.GetConfig<MissionConfig>().MissionDetailList[0].title);
    }

    [Fact]
    public void UpdateCheckAsksForAnUpdateOnlyWhenTheLogConfigDoes()
    {
        Start();
        // The game hall copies its log config to <data>/Log243/LogConfig.xml and names the folder.
        TSDKWrapper.Instance.QueryWhitelistPath();
        Host.Wait(0.5f);
        Assert.False(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Compelled));
        Assert.False(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Alternative));

        string logConfig = Path.Combine(Host.DataPath, "Log243", "LogConfig.xml");
        File.WriteAllText(logConfig, File.ReadAllText(logConfig).Replace("MiniVersion=\"2.9.0\"", "MiniVersion=\"3.0.0\"").Replace("CurrVersion=\"2.9.23\"", "CurrVersion=\"3.0.1\""));
        UpdateCritieria.UpdateInfo info;
        Assert.True(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Compelled, out info));
        Assert.Equal("http://download.game.example/ValviDor.apk", info.Url);
        Assert.False(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Alternative));
    }
}
