using System.Xml.Serialization;

// Element classes of the <MIC> config (IOSPrivateConfig). Attribute names follow the member names.

/// <summary>
/// One room of the room list: SceneDetail/scene.
/// </summary>
public class SceneDetailItem
{
    [XmlAttribute("SceneID")]
    public uint SceneID { get; set; }

    /// <summary>
    /// The mode: 0 classic, 1 chaodi, 2 510K, 3 lianda.
    /// </summary>
    [XmlAttribute("FieldType")]
    public uint FieldType { get; set; }

    [XmlAttribute("LevelType")]
    public uint LevelType { get; set; }

    /// <summary>
    /// Position of the room button within its field, from 0.
    /// </summary>
    [XmlAttribute("Index")]
    public int Index { get; set; }

    [XmlAttribute("MinBean")]
    public int MinBean { get; set; }

    /// <summary>
    /// -1 means no upper limit.
    /// </summary>
    [XmlAttribute("MaxBean")]
    public int MaxBean { get; set; }

    [XmlAttribute("RecommendMinBean")]
    public int RecommendMinBean { get; set; }

    [XmlAttribute("RecommendMaxBean")]
    public int RecommendMaxBean { get; set; }

    [XmlAttribute("DiFen")]
    public int DiFen { get; set; }

    [XmlAttribute("Ticket")]
    public int Ticket { get; set; }

    [XmlAttribute("ResultMaxBean")]
    public long ResultMaxBean { get; set; }

    [XmlAttribute("IsFiveCross")]
    public bool IsFiveCross { get; set; }

    [XmlAttribute("IsChaodiEnabled")]
    public bool IsChaodiEnabled { get; set; }

    [XmlAttribute("IsRandomTrumpEnabled")]
    public bool IsRandomTrumpEnabled { get; set; }

    /// <summary>
    /// Players in the room, known only at run time.
    /// </summary>
    [XmlIgnore]
    public int OnlineNum { get; set; }
}

/// <summary>
/// A friends-to-play room: FriendToPlaySceneinfo/scene. A zero ticket is a free room.
/// </summary>
public class FriendToPlaySceneinfo
{
    [XmlAttribute("SceneID")]
    public uint SceneID { get; set; }

    [XmlAttribute("SceneName")]
    public string SceneName { get; set; }

    [XmlAttribute("Ticket")]
    public int Ticket { get; set; }
}

/// <summary>
/// A field (mode) name and the names of its levels: FieldMappingTable/field.
/// </summary>
public class FieldMappingT
{
    [XmlAttribute("FieldID")]
    public uint FieldID { get; set; }

    [XmlAttribute("FieldName")]
    public string FieldName { get; set; }

    [XmlElement("level")]
    public LevelMappingT[] Levels { get; set; }
}

public class LevelMappingT
{
    [XmlAttribute("LevelID")]
    public uint LevelID { get; set; }

    [XmlAttribute("LevelName")]
    public string LevelName { get; set; }
}

/// <summary>
/// An activity button: btnType 0 opens friends-to-play, 1 the lucky wheel, any other value
/// activitiesUrl.
/// </summary>
public class SelectUIActivities
{
    [XmlAttribute("imageName")]
    public string imageName { get; set; }

    [XmlAttribute("btnType")]
    public int btnType { get; set; }

    [XmlAttribute("activitiesUrl")]
    public string activitiesUrl { get; set; }
}

/// <summary>
/// Member privileges: whether they show, and the bonus percents as shown ("10%").
/// </summary>
public class VipSettingT
{
    [XmlAttribute("Enabled")]
    public bool Enabled { get; set; }

    [XmlAttribute("QQSvipPercent")]
    public string QQSvipPercent { get; set; }

    [XmlAttribute("QQVipPercent")]
    public string QQVipPercent { get; set; }

    [XmlAttribute("SQGameCenterPercent")]
    public string SQGameCenterPercent { get; set; }

    [XmlAttribute("WXGameCenterPercent")]
    public string WXGameCenterPercent { get; set; }
}

/// <summary>
/// The casual room (9243) button shows when Enabled is 1.
/// </summary>
public class XiuxianConfig
{
    [XmlAttribute("Enabled")]
    public int Enabled { get; set; }
}

public class ServiceSwitch
{
    [XmlAttribute("Enabled")]
    public bool Enabled { get; set; }

    [XmlAttribute("Url")]
    public string Url { get; set; }
}

public class StoreServiceSwitch
{
    [XmlAttribute("Enabled")]
    public bool Enabled { get; set; }

    [XmlAttribute("DiamondUrl")]
    public string DiamondUrl { get; set; }

    [XmlAttribute("BeanUrl")]
    public string BeanUrl { get; set; }

    [XmlAttribute("ExchangeUrl")]
    public string ExchangeUrl { get; set; }
}

public class CGIDomain
{
    [XmlAttribute("NormalDomain")]
    public string NormalDomain { get; set; }

    [XmlAttribute("ExchangeDomain")]
    public string ExchangeDomain { get; set; }
}

// The three below are elements of <MIC> that no code reads; their content is skipped.
public class UpdateConfig
{
}

public class TipConfig
{
}

public class TipTimeConfig
{
}
