/*
 * Checks the shipped config files end to end: each one is requested from the game hall through
 * ConfigProvider, host time is advanced with Host.Wait so the downloads land, and the parsed
 * objects are read back with GetConfig. OnConfigFileReloaded is a static event, so the first test
 * subscribes a recorder and removes it in finally. Every test starts from JobRun.Reset because the
 * program's state is process-wide. The update test rewrites the log config the game hall copied,
 * and the last test reads two files straight from the repository with XmlSerializer.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TSDKNative;
using UnityEngine;
using Xunit;

public class ConfigTests
{
    /// <summary>
    /// Walks up from the test binary's folder until one holds 002_ValviDor/Config, then reads the
    /// named file from there.
    /// </summary>
    static string Shipped(string name)
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "002_ValviDor", "Config"))) dir = dir.Parent;
        return File.ReadAllText(Path.Combine(dir.FullName, "002_ValviDor", "Config", name));
    }

    /// <summary>
    /// Every entry is requested first and the wait comes once afterwards, so all the downloads
    /// complete within the same half second of host time.
    /// </summary>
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
        JobRun.Reset();
        LoginManager.CurrentPlatform = Apollo.ApolloPlatform.Wechat;
        string reloaded = null;
        // Appends "name:id;" for each reload. reloaded starts null and C# concatenates null as
        // empty, so one reload of MatchConfig.xml with id 2 gives "MatchConfig.xml:2;".
        Action<string, ushort> onReload = (name, id) => reloaded += name + ":" + id + ";";
        ConfigProvider.OnConfigFileReloaded += onReload;
        try
        {
            DownloadAll();
            Assert.Equal("PrivateConfig.xml:1;MatchConfig.xml:2;StoreConfig.xml:3;MissionConfig.xml:4;", reloaded);
            // The QQ-only match is left out for a WeChat login.
            Assert.Equal(new uint[] { 24311 }, ConfigProvider.Instance.GetConfig<Config.Match.Root>().OlympicMatch.Select(m => m.ID));

            // The match lobby reloads its config the same way.
            LoginManager.CurrentPlatform = Apollo.ApolloPlatform.QQ;
            reloaded = null;
            ConfigProvider.Instance.DownloadConfig(ConfigProvider.Instance.GetEntry<Config.Match.Root>());
            Host.Wait(0.5f);
            Assert.Equal("MatchConfig.xml:2;", reloaded);
        }
        finally
        {
            // Removed here because the event is static, and the closure would otherwise keep
            // recording in later tests.
            ConfigProvider.OnConfigFileReloaded -= onReload;
        }
        Assert.Contains(Native.Received, line => line.StartsWith("DownloadCfgIni") && line.Contains("StoreConfig.xml"));
        Assert.True(File.Exists(Path.Combine(ConfigProvider.DownloadFolder, "StoreConfig.xml")));

        // Read after the QQ reload, so the QQ-only match 24312 now follows 24311.
        Config.Match.Root matches = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
        Assert.Equal(new uint[] { 24311, 24312 }, matches.OlympicMatch.Select(m => m.ID));
        Assert.Equal(new uint[] { 20243 }, matches.ChallengeMatch.Select(m => m.ID));

        IOSPrivateConfig mic = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        // Only scenes whose FieldType is 3 are kept, in list order.
        Assert.Equal(new uint[] { 10243, 11243, 12243, 13243 }, mic.SceneDetailList.Where(s => s.FieldType == 3).Select(s => s.SceneID));
        Assert.Equal("连打-5起", mic.GetSceneName(11243));
        Assert.Equal("好友房", mic.GetSceneName(18243));
        Assert.Equal("欢乐挑战赛", mic.GetSceneName(20243));

        StorePlatformConfig store = ConfigProvider.Instance.GetConfig<StoreConfig>().Config;
        Assert.Equal(new[] { "301", "302", "303" }, store.GetActiveItemSet("tools").Select(g => g.GoodIndex));
        Assert.Equal(3, store.GetActiveItemSet("diamond").Count());
        Assert.Equal("新手教学", ConfigProvider.Instance.GetConfig<MissionConfig>().MissionDetailList[0].title);
    }

    [Fact]
    public void UpdateCheckAsksForAnUpdateOnlyWhenTheLogConfigDoes()
    {
        JobRun.Reset();
        // The game hall copies its log config to <data>/Log243/LogConfig.xml and names the folder.
        TSDKWrapper.Instance.QueryWhitelistPath();
        Host.Wait(0.5f);
        Assert.False(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Compelled));
        Assert.False(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Alternative));

        string logConfig = Path.Combine(Host.DataPath, "Log243", "LogConfig.xml");
        // Raising MiniVersion from 2.9.0 to 3.0.0 and CurrVersion from 2.9.23 to 3.0.1 in the
        // copied file turns the compelled check on, while the alternative check stays false.
        File.WriteAllText(logConfig, File.ReadAllText(logConfig).Replace("MiniVersion=\"2.9.0\"", "MiniVersion=\"3.0.0\"").Replace("CurrVersion=\"2.9.23\"", "CurrVersion=\"3.0.1\""));
        UpdateCritieria.UpdateInfo info;
        Assert.True(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Compelled, out info));
        Assert.Equal("http://download.game.example/ValviDor.apk", info.Url);
        Assert.False(UpdateCritieria.Filter(UpdateCritieria.UpdateWay.Alternative));
    }

    [Fact]
    public void ShippedLuckyWheelAndLoginRewardsReadAsTheWheelReadsThem()
    {
        // The game hall sends these two in the message body; LuckyWheel reads them this way.
        LuckyWheelConfig wheel = (LuckyWheelConfig)new XmlSerializer(typeof(LuckyWheelConfig)).Deserialize(new StringReader(Shipped("LuckyWheel.xml")));
        Assert.Equal(12, wheel.MaxRouletteItem);
        Assert.Equal(12, wheel.RouletteItems.Length);
        LoginRewardsConfig login = (LoginRewardsConfig)new XmlSerializer(typeof(LoginRewardsConfig)).Deserialize(new StringReader(Shipped("LoginRewards.xml")));
        // strDayIndex is compared with ints, so the shipped days must parse as 1 through 5 in file
        // order.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, login.LoginRewardsItems.Select(item => item.strDayIndex));
    }
}
