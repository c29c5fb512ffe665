/*
 * Declares XmlSerializer-bound classes for several configuration documents: a platform config with
 * scene lookups, login and roulette rewards, a match list, missions and a store catalogue. It also
 * holds helpers that resolve names and filter entries against the running client. Attributes map
 * XML elements and attributes onto properties, while [XmlIgnore] properties turn raw strings into
 * flags, enums, integers or version ranges when read. Match data is prepared in two steps:
 * FilterMatches narrows Match to entries valid for this client version and login platform, then
 * DispatchMatchesByType splits the result into OlympicMatch and ChallengeMatch. Scene names fall
 * back from the scene tables to the friend-play list and then to the match config held by
 * ConfigProvider.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Config.Match;
using Config.Exchange;
using System.Collections.Generic;


/// <summary>
/// Root of the MIC document. Several switches, such as the shop and update flags, are kept as raw
/// strings, so callers decide how to read them. The three lookup methods below scan
/// SceneDetailList, FieldMapping and FriendToPlayinfo linearly. An array whose element is absent
/// from the XML stays null, and its foreach then throws.
/// </summary>
[XmlRoot("MIC")]
public class IOSPrivateConfig
{
    [XmlElement("com.tencent.qqgame.qqhlupwvga")]
    public UpdateConfig UpdateInfo { get; set; }

    [XmlElement("CGIDomain")]
    public CGIDomain CgiDomain { get; set; }

    [XmlArray("FieldMappingTable"), XmlArrayItem("field")]
    public FieldMappingT[] FieldMapping { get; set; }

    [XmlArray("SceneDetail"), XmlArrayItem("scene")]
    public SceneDetailItem[] SceneDetailList { get; set; }

    [XmlArray("FriendToPlaySceneinfo"), XmlArrayItem("scene")]
    public FriendToPlaySceneinfo[] FriendToPlayinfo { get; set; }

    [XmlArray("SelectUIActivities"), XmlArrayItem("activities")]
    public SelectUIActivities[] SelectUiAct { get; set; }

    [XmlElement("ShopTipLabel")]
    public TipConfig ShopTip { get; set; }

    [XmlArray("ShopTip"), XmlArrayItem("starAndEndtime")]
    public TipTimeConfig[] ShopTime { get; set; }

    [XmlElement("BuyDiamonTipLabel")]
    public TipConfig BuyDiamondTip { get; set; }

    [XmlArray("BuyDiamonTip"), XmlArrayItem("starAndEndtime")]
    public TipTimeConfig[] BuyDiamondTime { get; set; }

    [XmlElement("xiuxian")]
    public XiuxianConfig Xiuxian { get; set; }

    [XmlElement("XuanWanFaToMatch")]
    public string XuanWanFaToMatch { get; set; }

    [XmlElement("VipSetting")]
    public VipSettingT VipSetting { get; set; }

    [XmlElement("iosfunction")]
    public IOSFunctionConfig IOSFunction { get; set; }

    [XmlElement("BrokeShopEnabled")]
    public string BrokeShopEnabled { get; set; }

    [XmlElement("NormalShopEnabled")]
    public string NormalShopEnabled { get; set; }

    [XmlElement("FriendRoomBtnEnabled")]
    public string FriendRoomBtnEnabled { get; set; }

	[XmlElement("xuanchangService")]
	public ServiceSwitch XuanchangService { get; set; }
	[XmlElement("feedbackService")]
	public ServiceSwitch FeedbackService { get; set; }
	/// <summary>
	/// Deserialized as an int, so a non-numeric element makes the whole document fail to load; if
	/// the element is absent the value stays 0.
	/// </summary>
	[XmlElement("requestBeanIntervals")]
	public int RequestBeanIntervals { get; set; }
    [XmlElement("storeServiceAndroid")]
    public StoreServiceSwitch StoreService { get; set; }
    [XmlElement("EnableYYBupdate")]
    public string UpdateFromYYBEnable { get; set; }

    [XmlElement("AlternativeOrCompelled")]
    public string AlternativeOrCompelledEnable { get; set; }

    /// <summary>
    /// Resolves a display name for a scene ID through up to four sources in order: a fixed name for
    /// one ID, the scene tables, the friend-play list and the match config. In the scene tables a
    /// name is returned only when both the field and its level match, and it is built as field
    /// name, dash, level name. For example, a scene with FieldType 2 and LevelType 3, where field 2
    /// is "A" and its level 3 is "B", yields "A-B". Returns null when no source knows the ID.
    /// </summary>
    public string GetSceneName(uint sceneId)
    {
        // Checked before any table, so this ID never reaches the lookups below.
        if (sceneId == 9243) // Bug 59941: 特殊处理休闲场
        {
            return "休闲场";
        }

        foreach (SceneDetailItem item in this.SceneDetailList)
        {
            if (item.SceneID == sceneId)
            {
                // sceneName is overwritten on a field hit and is only ever returned with a level
                // appended. A field hit without a level match therefore keeps scanning and then
                // falls through to the later sources.
                string sceneName = "-";
                uint fieldId = item.FieldType;
                uint levelId = item.LevelType;
                foreach (FieldMappingT field in this.FieldMapping)
                {
                    if (field.FieldID == fieldId)
                    {
                        sceneName = field.FieldName;
                        // A field with no Levels array cannot produce a name here.
                        if (field.Levels != null)
                        {
                            foreach (LevelMappingT level in field.Levels)
                            {
                                if (level.LevelID == levelId) {
                                    sceneName = sceneName + "-" + level.LevelName;
                                    return sceneName;
                                }
                            }
                        }
                    }
                }
            }
        }
        // 第三方玩法会出现在这里
        FriendToPlaySceneinfo friendtoplayinfo = GetPlaySceneInfo(sceneId);
        // The friend-play lookup runs after the scene tables, so an ID present in both gets the
        // table name.
        if (friendtoplayinfo != null)
            return friendtoplayinfo.SceneName;

        // 奥赛
		Config.Match.Root matches = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
		// The match config may not be loaded. HasMatchID also returns false when its Match list is
		// null, and GetMatch then repeats the same linear scan to fetch the name.
		if (matches != null && matches.HasMatchID(sceneId))
		{
            return matches.GetMatch(sceneId).Name;
		}

        return null;
    }

    /// <summary>
    /// Returns the first SceneDetailItem with the given ID, or null; duplicates after the first are
    /// never reached.
    /// </summary>
    public SceneDetailItem GetScene(uint sceneId)
    {
        foreach (SceneDetailItem item in this.SceneDetailList)
        {
            if (item.SceneID == sceneId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Same first-hit scan over FriendToPlayinfo; a missing FriendToPlaySceneinfo element leaves
    /// the array null and makes the loop throw.
    /// </summary>
    public FriendToPlaySceneinfo GetPlaySceneInfo(uint sceneId)
    {
        foreach (FriendToPlaySceneinfo item in this.FriendToPlayinfo)
        {
            if (item.SceneID == sceneId)
            {
                return item;
            }
        }
        return null;
    }
}

/// <summary>
/// One reward row read entirely from XML attributes; strItemID, nItemNum and strDayIndex are typed
/// int, so a non-numeric value fails deserialization of the document.
/// </summary>
public class LoginRewardsItem
{
    [XmlAttribute("strItemType")]
    public string strItemType { get; set; }
    [XmlAttribute("strItemID")]
    public int strItemID { get; set; }
    [XmlAttribute("nItemNum")]
    public int nItemNum { get; set; }
    [XmlAttribute("strIconURL")]
    public string strIconURL { get; set; }
    [XmlAttribute("strItemName")]
    public string strItemName { get; set; }
    [XmlAttribute("strExtraDesc")]
    public string strExtraDesc { get; set; }
    [XmlAttribute("strDayIndex")]
    public int strDayIndex { get; set; }
    [XmlAttribute("strItemNameOnWheel")]
    public string strItemNameOnWheel { get; set; }
}

/// <summary>
/// Root of the login-rewards document, holding only the item list.
/// </summary>
[XmlRoot("ContLoginRewards")]
public class LoginRewardsConfig
{
    [XmlArray("RewardItems"), XmlArrayItem("item")]
    public LoginRewardsItem[] LoginRewardsItems { get; set; }
}

public class RouletteItem
{
    [XmlAttribute("strItemType")]
    public string strItemType { get; set; }
    [XmlAttribute("strItemID")]
    public int strItemID { get; set; }
    [XmlAttribute("nItemNum")]
    public int nItemNum { get; set; }
    [XmlAttribute("strIconURL")]
    public string strIconURL { get; set; }
    [XmlAttribute("strItemName")]
    public string strItemName { get; set; }
    [XmlAttribute("strExtraDesc")]
    public string strExtraDesc { get; set; }
    [XmlAttribute("strItemNameOnWheel")]
    public string strItemNameOnWheel { get; set; }
}

/// <summary>
/// Roulette document with a diamond cost, a maximum item count and the item list; MaxRouletteItem
/// and the length of RouletteItems are read independently of each other.
/// </summary>
[XmlRoot("RouletteConfig")]
public class LuckyWheelConfig
{
    [XmlElement("DiamondPrice")]
    public int DiamondPrice { get; set; }

    [XmlElement("MaxRouletteItem")]
    public int MaxRouletteItem { get; set; }

    [XmlArray("RouletteItems"), XmlArrayItem("item")]
    public RouletteItem[] RouletteItems { get; set; }
}

namespace Config.Match
{
    /// <summary>
    /// Match config root. Match holds the deserialized list until FilterMatches replaces it.
    /// OlympicMatch and ChallengeMatch are never read from XML and stay null until
    /// DispatchMatchesByType fills them.
    /// </summary>
    [XmlRoot("MatchConfig")]
    public class Root
    {
        private const string LOG_PREFIX = "Match root: ";

        [XmlElement("Lobby")]
        public Lobby Lobby { get; set; }

        [XmlElement("NoticeBoardWeb")]
        public NoticeWeb web { get; set; }

        [XmlElement("RollType")]
        public RollType RollType { get; set; }

        [XmlElement("OlympicSettings")]
        public OlympicSettings OlympicSettings { get; set; }

        [XmlArray("MatchList"), XmlArrayItem("Item")]
        public MatchItem[] Match { get; set; }

        [XmlIgnore]
        public MatchItem[] OlympicMatch { get; set; }

        [XmlIgnore]
        public MatchItem[] ChallengeMatch { get; set; }

        [XmlArray("NoticeBoardTextAndroid"), XmlArrayItem("notice")]
        public MatchNoticeText[] NoticeText { get; set; }

        /// <summary>
        /// Turns GetMatch's exceptions into a bool: false when Match is null or holds no entry with
        /// this ID. Only InvalidOperationException is caught, which covers both cases GetMatch
        /// throws itself.
        /// </summary>
        public bool HasMatchID(uint id)
        {
            try
            {
                GetMatch(id);
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Linear scan returning the first entry whose ID matches, so a duplicated ID resolves to
        /// its earliest entry. It throws InvalidOperationException rather than returning null, so
        /// callers check HasMatchID first or catch it.
        /// </summary>
        public MatchItem GetMatch(uint id)
        {
            if (Match == null)
            {
                throw new InvalidOperationException("match list is null");
            }

            for (int i = 0; i < Match.Length; i++)
            {
                if (Match[i].ID == id)
                {
                    return Match[i];
                }
            }

            throw new InvalidOperationException("match not found");
        }

        /// <summary>
        /// Replaces Match with the subset whose Android version range contains the running client
        /// version and that is enabled for the current login platform. Match must be non-null. Run
        /// this before DispatchMatchesByType so the typed arrays hold only filtered matches.
        /// </summary>
        public void FilterMatches()
        {
            List<MatchItem> filtered = new List<MatchItem>();
            // The running bundle version, parsed once and compared against every match's range.
            Ver.Ver xiuxian = new Ver.Ver(CurrentBundleVersion.VERSION);

            for (int i = 0; i < this.Match.Length; i++)
            {
                MatchItem match = this.Match[i];
                // The try covers both the range check and the platform check, so an exception from
                // one match drops just that match and the loop carries on.
                try
                {
                    Ver.Ranges range;
                    range = new Ver.Ranges();
                    // AndroidClientVersion builds a fresh Ranges from the raw string on each read;
                    // if Ranges rejects the string, the exception lands in the catch below.
                    range = match.AndroidClientVersion;
					if (!range.In(xiuxian))
       				{
						continue;
                    }

                    // A match without an AvailableFor element is kept on every platform; with one,
                    // only a platform whose flag is exactly "1" keeps it.
                    if (match.AvailableFor != null)
                    {
                        switch (LoginManager.CurrentPlatform)
                        {
                            case Apollo.ApolloPlatform.QQ:
                                if (!match.AvailableFor.QQ) continue;
                                break;
                            case Apollo.ApolloPlatform.Wechat:
                                if (!match.AvailableFor.WeChat) continue;
                                break;
                            case Apollo.ApolloPlatform.Guest:
                                if (!match.AvailableFor.Guest) continue;
                                break;
                            // Any other login platform drops the match whenever AvailableFor is
                            // given.
                            default:
                                continue;
                        }
                    }

                    filtered.Add(match);
                }
                catch
                {
                    // The raw attribute text is logged because the parsed range could not be
                    // relied on.
                    string rangeString = match.AndroidClientVersionString;
                    Logger.Log("Match Lobby: Match {0} contains invalid version range value ({1})", match.ID, rangeString);
                }
            }

            // Match is reassigned to a new array, so references taken earlier still point at the
            // unfiltered list.
            this.Match = filtered.ToArray();
        }

        /// <summary>
        /// Splits Match by Type into two fresh arrays, replacing any previous ones; each match
        /// lands in at most one, since Type returns a single value. A type string other than
        /// olympic or challenge makes Type throw, nothing here catches it, and the method then
        /// stops without assigning either array.
        /// </summary>
        public void DispatchMatchesByType()
        {
            List<MatchItem> olympicMatches = new List<MatchItem>();
            List<MatchItem> challengeMatches = new List<MatchItem>();

            for (int i = 0; i < this.Match.Length; i++)
            {
                MatchItem match = this.Match[i];
                
                if (match.Type == global::Lobby.Match.MatchType.Olympic)
                {
                    olympicMatches.Add(match);
                }

                if (match.Type == global::Lobby.Match.MatchType.Challenge)
                {
                    challengeMatches.Add(match);
                }
            }

            // Both arrays are assigned together only after the whole list has been walked.
            this.OlympicMatch = olympicMatches.ToArray();
            this.ChallengeMatch = challengeMatches.ToArray();
        }
    }
    /// <summary>
    /// Holds the lobby badge settings, split per platform inside MatchButtonBadge.
    /// </summary>
    public class Lobby
    {
        [XmlElement("MatchButtonBadge")]
        public MatchButtonBadge MatchButtonBadge { get; set; }
    }
    public class NoticeWeb
    {
        [XmlElement("web")]
        public TextOnly WebAddress { get; set; }
    }
    public class RollType
    {
        [XmlElement("Type")]
        public TypeOfRoll TypeOfRoll { get; set; }
    }
    public class TypeOfRoll
    {
        [XmlElement("Olympic")]
        public TextOnly Olympic { get; set; }

        [XmlElement("Challenge")]
        public TextOnly Challenge { get; set; }
    }

    /// <summary>
    /// Serialized as public fields rather than properties. A field whose element is absent stays
    /// null, and reading its Value then throws NullReferenceException.
    /// </summary>
    public class OlympicSettings
    {
        [XmlElement("OverallMatchId")]
        public IntegerOnly OverallMatchId;

        [XmlElement("SeriesListRefreshInterval")]
        public IntegerOnly SeriesListRefreshInterval;
    }

    public class MatchButtonBadge
    {
        [XmlElement("Android")]
        public TextOnly Android { get; set; }
        [XmlElement("iOS")]
        public TextOnly iOS { get; set; }
    }

    /// <summary>
    /// Wraps an element whose inner text is the whole value; used wherever the XML puts a string
    /// directly inside an element.
    /// </summary>
    public class TextOnly
    {
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Keeps the element text raw and parses it on every Value read, so missing or non-numeric text
    /// throws at read time rather than at load; for example "30" gives 30.
    /// </summary>
    public class IntegerOnly
    {
        [XmlText]
        public string _raw_text { get; set; }

        [XmlIgnore]
        public int Value { get { return int.Parse(_raw_text); } }
    }

    /// <summary>
    /// One notice entry, with title and body taken from attributes.
    /// </summary>
    public class MatchNoticeText
    {
        [XmlAttribute("Title")]
        public string title { get; set; }

        [XmlAttribute("Content")]
        public string content { get; set; }
    }

    /// <summary>
    /// One Item of MatchList. Raw attributes are kept as strings, and the [XmlIgnore] properties
    /// convert them on each read without caching.
    /// </summary>
    public class MatchItem
    {
        [XmlAttribute("id")]
        public uint ID { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("type")]
        public string _type { get; set; }

        [XmlIgnore]
        public global::Lobby.Match.MatchType Type {
            get {
                if (_type.ToLower() == "olympic")
                    return global::Lobby.Match.MatchType.Olympic;
                else if (_type.ToLower() == "challenge")
                    return global::Lobby.Match.MatchType.Challenge;

                throw new InvalidOperationException();
            }
        }

        [XmlAttribute("androidClientVersion")]
        public string AndroidClientVersionString { get; set; }

        /// <summary>
        /// Builds a new Ranges from the raw string on every access, so a string Ranges rejects
        /// fails again on each read.
        /// </summary>
        [XmlIgnore]
        public Ver.Ranges AndroidClientVersion {
            get {
                return new Ver.Ranges(AndroidClientVersionString);
            }
        }

        [XmlAttribute("iosClientVersion")]
        public string iOSClientVersionString { get; set; }

        /// <summary>
        /// Same conversion for the iOS attribute; FilterMatches uses only the Android range.
        /// </summary>
        [XmlIgnore]
        public Ver.Ranges iOSClientVersion {
            get {
                return new Ver.Ranges(iOSClientVersionString);
            }
        }

        [XmlElement("Icon")]
        public Icon Icon { get; set; }
        [XmlElement("PlayerCount")]
        public PlayerCount PlayerCount { get; set; }
        [XmlElement("SignupLimit")]
        public SignupLimit SignupLimit { get; set; }
        [XmlElement("BeanPerScore")]
        public BeanPerScore BeanPerScore { get; set; }
        [XmlElement("AvailableFor")]
        public AvailableFor AvailableFor { get; set; }
        [XmlElement("Privileges")]
        public Privileges Privileges { get; set; }
        [XmlElement("SeriesId")]
        public SeriesId SeriesId { get; set; }
        [XmlElement("SceneId")]
        public SeriesId SceneId { get; set; }
        [XmlElement("HowToGetIfTicketOnly")]
        public TextOnly HowToGetIfTicketOnly { get; set; }

        [XmlArray("Details"), XmlArrayItem("Detail")]
        public Detail[] Details { get; set; }

        [XmlArray("Awards"), XmlArrayItem("Award")]
        public Award[] Awards { get; set; }

        [XmlElement("Rules")]
        public Rules Rules { get; set; }
    }

    public class Icon
    {
        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlText]
        public string Name { get; set; }
    }

    public class PlayerCount
    {
        [XmlAttribute("min")]
        public int Min { get; set; }
    }

    public class SignupLimit
    {
        [XmlAttribute("minBean")]
        public int MinBean { get; set; }
        [XmlAttribute("maxBean")]
        public int MaxBean { get; set; }
    }

    public class BeanPerScore
    {
        [XmlAttribute("value")]
        public int Value { get; set; }
    }

    /// <summary>
    /// Each flag is true only for the exact text "1"; "true", "yes" or a missing attribute all read
    /// as false.
    /// </summary>
    public class AvailableFor
    {
        [XmlAttribute("qq")]
        public string _qq { get; set; }
        [XmlAttribute("wechat")]
        public string _wechat { get; set; }
        [XmlAttribute("guest")]
        public string _guest { get; set; }

        [XmlIgnore]
        public bool QQ { get { return _qq == "1"; } }
        [XmlIgnore]
        public bool WeChat { get { return _wechat == "1"; } } 
        [XmlIgnore]
        public bool Guest { get { return _guest == "1"; } } 
    }

    public class Privileges
    {
        [XmlAttribute("require")]
        public string _require { get; set; }

        /// <summary>
        /// Lowercases the stored list but not the argument, and tests substring containment. With
        /// require="VIP", Require("vip") is true and Require("VIP") is false, while "vip" also
        /// matches inside "svip". A missing attribute throws.
        /// </summary>
        public bool Require(string privilege)
        {
            return _require.ToLower().Contains(privilege);
        }
    }

    public class Detail
    {
        [XmlText]
        public string Text { get; set; }
    }

    public class Award
    {
        [XmlAttribute("label")]
        public string Label { get; set; }

        [XmlText]
        public string Name { get; set; }
    }

    public class Rules
    {
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// [XmlText] on an int, so the element must hold an integer for the document to load; MatchItem
    /// also uses this type for SceneId.
    /// </summary>
    public class SeriesId
    {
        [XmlText]
        public int Value { get; set; }
    }

    public class MatchId
    {
        [XmlText]
        public int Value { get; set; }
    }
}

/// <summary>
/// Reward attached to one mission: a text description, an amount and a numeric reward type.
/// </summary>
public class RewardDsp
{
    [XmlAttribute("desc")]
    public string desc { get; set; }

    [XmlAttribute("value")]
    public int value { get; set; }

    [XmlAttribute("reType")]
    public int reType { get; set;}
}
/// <summary>
/// One mission definition read from attributes, with a nested reward element.
/// </summary>
public class MissionDsp
{
    [XmlAttribute("missionType")]
    public int missionType { get; set; }

    [XmlAttribute("missionID")]
    public int missionID { get; set; }

    [XmlAttribute("desc")]
    public string description { get; set; }

    [XmlAttribute("title")]
    public string title { get; set; }

    [XmlAttribute("count")]
    public int count { get; set; }

    [XmlElement("reward")]
    public RewardDsp reward { get; set; }
}

/// <summary>
/// Root of the mission document; the XML element names are spelled exactly as given here.
/// </summary>
[XmlRoot("MissonNode")]
public class MissionConfig
{
    [XmlArray("MissonLib"), XmlArrayItem("MissionInfo")]
    public MissionDsp[] MissionDetailList { get; set; }
}
/// <summary>
/// Plain inner-text wrapper for this config family, the same shape as Config.Match.TextOnly.
/// </summary>
public class CfgTextOnly {
    [XmlText]
    public string Text { get; set; }
}

/// <summary>
/// Every attribute is kept as a string. GetActiveItemSet parses Version, OnShelf and OffShelf, and
/// when one of them is empty or absent it imposes no limit.
/// </summary>
public class GoodsItem
{
    [XmlAttribute("platform")]
    public string Platform { get; set; }

    [XmlAttribute("version")]
    public string Version { get; set; }

    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("onshelf")]
    public string OnShelf { get; set; }

    [XmlAttribute("offshelf")]
    public string OffShelf { get; set; }

    [XmlAttribute("timelimit")]
    public string TimeLimit { get; set; }

    [XmlAttribute("type")]
    public string Type { get; set; }

    [XmlAttribute("paytype")]
    public string PayType { get; set; }

    [XmlAttribute("proportion")]
    public string Proportion { get; set; }

    [XmlAttribute("price")]
    public string Price { get; set; }

    [XmlAttribute("discount")]
    public string Discount { get; set; }

    [XmlAttribute("number")]
    public string Number { get; set; }

    [XmlAttribute("image")]
    public string Image { get; set; }

    [XmlAttribute("seen")]
    public string Seen { get; set; }

    [XmlAttribute("flag")]
    public string Flag { get; set; }

	[XmlAttribute("goodindex")]
	public string GoodIndex{get;set;}
}

/// <summary>
/// Store items for one platform entry plus a diamond picture name.
/// </summary>
public class StorePlatformConfig
{
    [XmlArray("itemset"), XmlArrayItem("Item")]
    public GoodsItem[] ItemSet { get; set; }

    [XmlElement("diamondpicture")]
    public string DiamondPicture { get; set; }
    /// <summary>
    /// Returns a lazy LINQ query: the filters run when the caller enumerates, while the platform
    /// and server time are fixed when this method is called. An item passes only when all of these
    /// hold: its type matches (or type is "all"); its platform is empty or equals the current one;
    /// its version is empty or not newer than the client; and the server time lies strictly between
    /// any non-empty on-shelf and off-shelf times. ItemSet must be non-null.
    /// </summary>
    public IEnumerable<GoodsItem> GetActiveItemSet(string type = "all")
    {
        // Stays null for platforms other than the three listed, so then only items with an empty
        // platform pass.
        string activePlatform = null;

        switch(LoginManager.CurrentPlatform)
        {
            case Apollo.ApolloPlatform.QQ:
                activePlatform = "qq";
                break;
            case Apollo.ApolloPlatform.Wechat:
                activePlatform = "weixin";
                break;
            case Apollo.ApolloPlatform.Guest:
                activePlatform = "guest";
                break;
        }

        // The local clock is converted to server time so shelf windows follow the server; it is
        // taken once per call.
        DateTime serverTime = LocalStorage.ToServerTime(DateTime.Now);

        // DateTime.Parse throws during enumeration on an unparseable shelf time, which ends the
        // enumeration rather than skipping that item. For example, an OnShelf two days ago with an
        // OffShelf tomorrow keeps the item, while an OffShelf equal to the server time drops it.
        return this.ItemSet.Where(
            item => (type == "all" || item.Type == type) &&
            (string.IsNullOrEmpty(item.Platform) || item.Platform == activePlatform) &&
            (string.IsNullOrEmpty(item.Version) || new Ver0(item.Version) <= Ver0.Current) &&
            (string.IsNullOrEmpty(item.OnShelf) || DateTime.Parse(item.OnShelf) < serverTime) &&
            (string.IsNullOrEmpty(item.OffShelf) || DateTime.Parse(item.OffShelf) > serverTime)
        );
    }
}

/// <summary>
/// Gift entry: price and originalprice are floats, charm is an int, and version stays a raw string
/// that nothing here checks.
/// </summary>
public class GiftItem
{
    [XmlAttribute("name")]
    public string name { get; set; }
    [XmlAttribute("id")]
    public int id { get; set; }
    [XmlAttribute("price")]
    public float price { get; set; }
    [XmlAttribute("originalprice")]
    public float originalprice  { get; set; }
    [XmlAttribute("charm")]
    public int charm { get; set; }
    [XmlAttribute("animation")]
    public string animation { get; set; }
    [XmlAttribute("version")]
    public string version { get; set; }
}

/// <summary>
/// Wrapper for the gift list under the gift element.
/// </summary>
public class GiftConfigT
{
    [XmlArray("itemset"), XmlArrayItem("item")]
    public GiftItem[] ItemSet { get; set; }
}

/// <summary>
/// Entry of the AvailableItems table, giving an item's ID, display name, icon, sort order and kind.
/// </summary>
public class CfgAvailableItem
{
    [XmlIgnore]
    private Item.Type _type_cache;

    /// <summary>
    /// XmlSerializer runs this constructor before applying attributes, so an item without an order
    /// attribute keeps int.MaxValue, which is above any explicit order.
    /// </summary>
    public CfgAvailableItem()
    {
        this.Order = int.MaxValue;
    }

    [XmlAttribute("ID")]
    public int ID { get; set; }

    [XmlAttribute("name")]
    public string Name { get; set; }

    [XmlAttribute("type")]
    public string _type { get; set; }

    /// <summary>
    /// Maps _type case-insensitively on first read and stores the result in _type_cache; unknown
    /// text maps to Other. The cache is reused only while it differs from default(Item.Type), and a
    /// null _type throws.
    /// </summary>
    [XmlIgnore]
    public Item.Type Type {
        get {
            if (_type_cache == default(Item.Type)) {
                switch (_type.ToLower()) {
                    case "bean":
                        _type_cache = Item.Type.Bean;
                        break;
                    case "diamond":
                        _type_cache = Item.Type.Diamond;
                        break;
                    case "gift":
                        _type_cache = Item.Type.Gift;
                        break;
                    case "tool":
                        _type_cache = Item.Type.Tool;
                        break;
                    case "ticket":
                        _type_cache = Item.Type.Ticket;
                        break;
                    case "exchangeticket":
                        _type_cache = Item.Type.ExchangeTicket;
                        break;
                    default:
                        _type_cache = Item.Type.Other;
                        break;
                }
            }
            return _type_cache;
        }
    }

    [XmlAttribute("icon")]
    public string Icon { get; set; }

    [XmlAttribute("order")]
    public int Order { get; set; }

	[XmlElement ("RememberCard")]
	public CfgItemToolRememberCard RememberCard { get; set; }

	static Dictionary<string, int> jp;
}

/// <summary>
/// Only the type attribute of the RememberCard element is read.
/// </summary>
public class CfgItemToolRememberCard{
	[XmlAttribute("type")]
	public string Type { get; set; }
}

/// <summary>
/// Root of itemcfg: the store catalogue under the Android2.8 element, gifts, the available item
/// table and the exchange config from Config.Exchange.
/// </summary>
[XmlRoot("itemcfg")]
public class StoreConfig
{
    [XmlElement("Android2.8")]
    public StorePlatformConfig Config { get; set; }

    [XmlElement("gift")]
    public GiftConfigT GiftConfig { get; set; }

    [XmlArray("AvailableItems"), XmlArrayItem("Item")]
    public CfgAvailableItem[] AvailableItems { get; set; }

    [XmlElement("Exchange")]
    public Config.Exchange.Root Exchange { get; set; }
}


//抽象出本地游戏目录
public static class DirectoryTool
{
    /// <summary>
    /// Falls back to a fixed path when Unity returns null or an empty string for
    /// persistentDataPath.
    /// </summary>
    public static string persistentDataPath
    {
        get
        {
            return (Application.persistentDataPath == null || Application.persistentDataPath == string.Empty) ? "/data/data/com.tencent.qqgame.qqhlupwvga" : Application.persistentDataPath;
        }
    }

    public static string LocalPathToStreamingAssetsPath(string localPath)
    {
        return "jar:file://" + Application.dataPath + "!/assets/" + localPath;
    }

}
