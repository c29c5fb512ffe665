namespace HuanLeGameSo
{
    // The game server's numbers can't be read from the client. Where no line of code fixes a number,
    // it is chosen here once, to fit every ordering and comparison the code makes (noted per enum).

    /// <summary>
    /// Table status, cast from dwGame_status / iGameStatus. Fixed by the code: GS_NOSTART = 0 and a
    /// started game is (int) &gt; 0. Chosen to fit the comparisons:
    /// GS_ORDER_GETBENEATH = 3 (MainGameViewController.Cards lays out hands for "(int)status &gt;= 3" where the
    /// tutorial writes "&gt;= GS_ORDER_GETBENEATH"); DEAL &lt; ORDER &lt; ORDER_GETBENEATH &lt;= TELL_OVER (the
    /// called card shows in [DEAL..TELL_OVER], in the tutorial [ORDER..ORDER_GETBENEATH]); every play phase
    /// lies in (0..GS_ANTIBENEATH] or is GS_CROSS (PlaySceneData counts a reconnect as "in game" there);
    /// GIVE lies in [MING_START_HAND..QIANG_BANKER] (card counter); the between-hands statuses are
    /// negative, so GS_SETTLE &lt; every status where cards are touched (tutorial: "&gt; GS_SETTLE") and the
    /// idle ones are &lt; GS_DEAL (a ready notice counts there) and not "in game".
    /// </summary>
    public enum GAME_STATUS
    {
        GS_KONGWANG = -5,
        GS_WAIT_SETGAME = -4,
        GS_SILENCE = -3,
        GS_IDLE = -2,
        GS_SETTLE = -1,
        GS_NOSTART = 0,
        GS_DEAL = 1,
        GS_ORDER = 2,
        GS_ORDER_GETBENEATH = 3,
        GS_TELL_OVER = 4,
        GS_MING_START_HAND = 5,
        GS_ANTIBENEATH_GETBENEATH = 6,
        GS_GIVE = 7,
        GS_ANTIBENEATH = 8,
        GS_CROSS = 9,
        GS_QIANG_BANKER = 10,
    }

    /// <summary>SoNotifyMsgTV.iType. No number shows in the code: numbered in GameMsgCenter's order.</summary>
    public enum SJ_MSG_NOTIFY_TYPE
    {
        CMD_NOTIFY_DEFAULT = 0,
        CMD_NOTIFY_BASE_INFO = 1,
        CMD_NOTIFY_REPLAY_INFO = 2,
        CMD_NOTIFY_WATCHER_INFO = 3,
        CMD_NOTIFY_USER_READY = 4,
        CMD_NOTIFY_LOCKMONEY = 5,
        CMD_NOTIFY_GAMESTART = 6,
        CMD_NOTIFY_GAMEFINISH = 7,
        CMD_NOTIFY_FIRSTSENDCARDS = 8,
        CMD_NOTIFY_FORCEQUIT = 9,
        CMD_NOTIFY_SHOW_BENEATH = 10,
        CMD_NOTIFY_SET_BENEATH_CONFIRM = 11,
        CMD_NOTIFY_GIVE_CARDS = 12,
        CMD_NOTIFY_MONEY_SCORE = 13,
        CMD_NOTIFY_NEW_ROUND = 14,
        CMD_NOTIFY_SETTING_LIMITE = 15,
        CMD_NOTIFY_ORDER = 16,
        CMD_NOTIFY_SHOW_LASTROUND = 17,
        CMD_NOTIFY_SHOW_CURROUND = 18,
        CMD_NOTIFY_SHOW_MESSAGE = 19,
        CMD_NOTIFY_EXIT = 20,
        CMD_NOTIFY_EXIT_ANSWER = 21,
        CMD_NOTIFY_AUTOSTARTGAME = 22,
        CMD_NOTIFY_ESCAPLE = 23,
        CMD_NOTIFY_SERVER_GAME_END = 24,
        CMD_NOTIFY_ITEMINFO = 25,
        CMD_NOTIFY_BUYITEM = 26,
        CMD_NOTIFY_PLAYERITEM = 27,
        CMD_NOTIFY_OK_FOR_READY = 28,
        CMD_NOTIFY_SET_SHUAI_FAILE = 29,
        CMD_NOTIFY_EXIT_SAVE = 30,
        CMD_NOTIFY_TRUST = 31,
        CMD_NOTIFY_ANTI_BENEATH = 32,
        CMD_NOTIFY_GIVE = 33,
        CMD_NOTIFY_QUITE_ANTI = 34,
        CMD_REFRESH_BASE_INFO = 35,
        CMD_NOTIFY_CURRENT_CARDINFO = 36,
        CMD_NOTIFY_STARTNUM_ERROR = 37,
        CMD_NOTIFY_SCENE_INFO = 38,
        CMD_NOTIFY_RCMDCONDITION = 39,
        CMD_NOTIFY_CURRCMDURL = 40,
        CMD_NOTIFY_CHAT = 41,
        CMD_NOTIFY_SCENE_TABLE = 42,
        CMD_NOTIFY_ALL_JULE_JIFEN = 43,
        CMD_NOTIFY_ANTIBENEATH_START = 44,
        CMD_NOTIFY_CONTINUOUS_EVENT = 45,
        CMD_NOTIFY_CLIENT_MSG = 46,
        CMD_NOTIFY_CARDS_RECORD = 47,
        CMD_NOTIFY_CROSS_START = 48,
        CMD_NOTIFY_QUIT_CROSS = 49,
        CMD_NOTIFY_SET_CROSS = 50,
    }

    /// <summary>SoReqMsgTV.iType. QUIT_CROSS = 127 and SET_CROSS = 128 are the literals GameMsgCenter sends;
    /// the others are numbered from 1.</summary>
    public enum SJ_MSG_REQUEST_TYPE
    {
        CMD_REQUEST_BASE_INFO = 1,
        CMD_REQUEST_REPORT_CLINET_INFO = 2,
        CMD_REQUEST_SCENE_TABLE = 3,
        CMD_REQUEST_ORDER = 4,
        CMD_REQUEST_SET_BENEATH = 5,
        CMD_REQUEST_DEAL_FINISH = 6,
        CMD_REQUEST_TRUST_ON_GIVE_CARDS = 7,
        CMD_REQUEST_GIVE_CARDS = 8,
        CMD_REQUEST_TRUST = 9,
        CMD_REQUEST_QUITEANTI = 10,
        CMD_REQUEST_QUIT_CONTINUOUS = 11,
        CMD_REQUEST_CARDS_RECORD = 12,
        CMD_REQUEST_QUIT_CROSS = 127,
        CMD_REQUEST_SET_CROSS = 128,
    }

    /// <summary>Stage of the five-trump cross. Chosen from 1, so the 0 of a new CrossStage array is no stage.</summary>
    public enum SJ_CROSS_STAGE
    {
        STAGE_GIVE_CARDS = 1,
        STAGE_RECEIVE_CARDS = 2,
        STAGE_CROSS_FINISH = 3,
        STAGE_CROSS_QUIT = 4,
    }

    /// <summary>Why the cross is skipped; MainGameViewController.Cards's tip reads 101 and 102 as "nobody crossed".</summary>
    public enum CROSS_SKIP_REASON : short
    {
        NONE = 0,
        REASON_ALL_QUIT = 101,
    }

    /// <summary>The player's own cross status; 0 (a new value) is not quitted.</summary>
    public enum CROSS_PLAYER_STATUS
    {
        STATUS_QUITED = 1,
    }

    /// <summary>TLV types the client sends. CHOOSE_CARDS = 3 is the nType requestAutoPlay writes next to it.</summary>
    public enum ClientTVType
    {
        CLIENT_CAPABILITY = 1,
        CHOOSE_CARDS = 3,
    }

    /// <summary>Capability bits ORed into iClientCapablility.</summary>
    public enum ClientCapability
    {
        SHOW_SHOUSHOUBA = 1,
    }

    /// <summary>TLV type of the card record a replay carries (chosen; distinct from the other TLV types).</summary>
    public enum TTLVType
    {
        TLV_INFO_GET_CARDS_REQ_REC_EX = 30,
    }

    /// <summary>Tutorial seats: the player is local seat 1, and 4 is nobody (as in PlaySceneData).</summary>
    public enum Chair
    {
        BottomSide = 1,
        UnKnown = 4,
    }

    /// <summary>Local seats: the player is 1, and 4 is "no banker", as in PlaySceneData.</summary>
    public enum SeatPosition
    {
        BOTTOM = 1,
        END = 4,
    }

    /// <summary>Card numbers: 14 and 15 are the small and big joker (the card counter uses 0xe and 0xf).
    /// JSQKA is chosen as 16, a value the 4-bit called rank never takes.</summary>
    public enum ECARD
    {
        SUB_S_GIVE_SMALL_KING = 14,
        SUB_S_GIVE_BIG_KING = 15,
        JSQKA = 16,
    }

    /// <summary>A "who played" value outside the seats 0..3 and the "nobody" seat 4 (chosen).</summary>
    public enum TGiveErrorCode
    {
        GIVE_ERROR_CHECK = -1,
    }
}

namespace HuanLeGameSo
{
    /// <summary>TLV type of the game records a replay carries (chosen; distinct from the other TLV types).</summary>
    public enum ENETTLVTYPE
    {
        TLVTYPE_GAMERECORDS = 40,
    }
}
