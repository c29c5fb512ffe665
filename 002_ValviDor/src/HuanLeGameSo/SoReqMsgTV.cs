/*
 * Describes the requests the client sends to the game server as plain field layouts that TdrStruct
 * packs by reflection. SoReqMsgTV writes iType and then, through the USJReqMsgTVValue union, only
 * the body class whose Case matches that type. Every body derives from TSORequestTLV, and Fields
 * lists base-class fields first, so each body goes out as nTLVNum, the eight TLV entries, then its
 * own fields. Arrays always go out at the lengths set here, so these initializers fix the byte
 * size of each message.
 */
namespace HuanLeGameSo
{
    /// <summary>A request to the game server: the type, then the body that type selects.</summary>
    public class SoReqMsgTV : TdrStruct
    {
        public int iType;
        /// <summary>
        /// Selector reads iType from this object when packing and unpacking, so iType must be set
        /// first; an iType with no matching Case sends iType alone.
        /// </summary>
        [Select("iType")] public USJReqMsgTVValue stValue;
    }

    public class USJReqMsgTVValue : TdrUnion
    {
        /// <summary>
        /// Each enum constant becomes a long through CaseAttribute, and that long is what the
        /// selector value is compared against.
        /// </summary>
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_BASE_INFO)] public TCMD_REQUEST_BASE_INFO stREQUEST_BASE_INFO;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_REPORT_CLINET_INFO)] public TCMD_REQUEST_REPORT_CLINET_INFO stREQUEST_REPORT_CLINET_INFO;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_SCENE_TABLE)] public TCMD_REQUEST_SCENE_TABLE stREQUEST_SCENE_TABLE;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_ORDER)] public TCMD_REQUEST_ORDER stREQUEST_ORDER;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_SET_BENEATH)] public TCMD_REQUEST_SET_BENEATH stREQUEST_SET_BENEATH;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_DEAL_FINISH)] public TCMD_REQUEST_DEAL_FINISH stREQUEST_DEAL_DIPAI;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_TRUST_ON_GIVE_CARDS)] public TCMD_REQUEST_TRUST_ON_GIVE_CARDS stREQUEST_TRUST_ON_GIVE_CARDS;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_GIVE_CARDS)] public TCMD_REQUEST_GIVE_CARDS stREQUEST_GIVE_CARDS;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_TRUST)] public TCMD_REQUEST_TRUST stREQUEST_TRUST;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_QUITEANTI)] public TCMD_REQUEST_QUITEANTI stREQUEST_QUITEANTI;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_QUIT_CONTINUOUS)] public TCMD_REQUEST_QUIT_CONTINUOUS stREQUEST_QUIT_CONTINUOUS;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_SET_CROSS)] public TCMD_REQUEST_SET_CROSS stREQUEST_SET_CROSS;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_QUIT_CROSS)] public TCMD_REQUEST_QUIT_CROSS stREQUEST_QUIT_CROSS;
        [Case(SJ_MSG_REQUEST_TYPE.CMD_REQUEST_CARDS_RECORD)] public TCMD_CMD_REQUEST_CARDS_RECORD stREQUEST_CARDS_RECORD;
    }

    /// <summary>Every request ends with its TLV entries; nTLVNum counts the used ones.</summary>
    public abstract class TSORequestTLV : TdrStruct
    {
        public short nTLVNum;
        /// <summary>
        /// All 8 entries are packed whatever nTLVNum says; entries past it still go out with their
        /// own nType and nLen.
        /// </summary>
        public TSOTLVUNIT[] astTLVInfo = new TSOTLVUNIT[8];
    }

    /// <summary>
    /// These bodies carry only the inherited count and TLV entries.
    /// </summary>
    public class TCMD_REQUEST_BASE_INFO : TSORequestTLV { }
    public class TCMD_REQUEST_REPORT_CLINET_INFO : TSORequestTLV { }
    public class TCMD_REQUEST_SCENE_TABLE : TSORequestTLV { }
    public class TCMD_REQUEST_DEAL_FINISH : TSORequestTLV { }
    public class TCMD_REQUEST_TRUST_ON_GIVE_CARDS : TSORequestTLV { }
    public class TCMD_REQUEST_QUITEANTI : TSORequestTLV { }
    public class TCMD_REQUEST_QUIT_CROSS : TSORequestTLV { }
    public class TCMD_CMD_REQUEST_CARDS_RECORD : TSORequestTLV { }

    public class TCMD_REQUEST_ORDER : TSORequestTLV
    {
        public int iWhoeschair;
        /// <summary>Shape in the high nibble, rank in the low one.</summary>
        public int iCharcard;
        public int iNum;
    }

    public class TCMD_REQUEST_SET_BENEATH : TSORequestTLV
    {
        public int iNChair;
        public int iCardnum;
        /// <summary>
        /// Always packed as 8 ints (32 bytes), whatever iCardnum holds.
        /// </summary>
        public int[] m_beneath_cards = new int[8];
    }

    public class TCMD_REQUEST_GIVE_CARDS : TSORequestTLV
    {
        public int iCardnum;
        public int iNRemainCardNum;
        /// <summary>
        /// Always packed as 26 ints (104 bytes), whatever iCardnum holds.
        /// </summary>
        public int[] m_cards = new int[26];
    }

    public class TCMD_REQUEST_TRUST : TSORequestTLV
    {
        public sbyte chBTrust;
    }

    public class TCMD_REQUEST_QUIT_CONTINUOUS : TSORequestTLV
    {
        public short nSeatID;
    }

    public class TCMD_REQUEST_SET_CROSS : TSORequestTLV
    {
        public int iCrossStage;
        public int iCardsNum;
        public int[] Cards = new int[26];
    }
}
