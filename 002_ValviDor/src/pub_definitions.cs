// Codes shared with the game server. The client shows none of these numbers except where noted; the
// others are chosen once so that every TLV type selects one member of HuanLeGameSo.UTLVValue.

/// <summary>TLV types of the entries the server adds to a notice.</summary>
public enum pub_cmd_down_list
{
    eM_DOWN_TLV_TRUST = 10,
    eM_DOWN_TLV_PLAY_TIMEOUT = 11,
    eM_DOWN_TLV_NOTIFY_CARDS_RECORDS = 12,
    eM_DOWN_TLV_CROSS_REPLAY_INFO = 13,
}

/// <summary>TLV type of bytes relayed from another client.</summary>
public enum pub_cmd_scoket_list
{
    eM_DOWM_TLV_CLIENT_MSG = 20,
}

/// <summary>
/// Continuous-game events (nEventID). Fixed by the code: 3 is "beans exhausted" (MainGameViewController.DataLayer),
/// and the flee and cooperation events are the two that carry a coin amount (2 and 4).
/// </summary>
public enum pub_game_definition
{
    ECE_CONTINUE_FALL = 1,
    ECE_FLEE_NOTIFY = 2,
    ECE_SCORE_NO_MONEY = 3,
    ECE_COOPERATION = 4,
}

/// <summary>Commands sent to TSDK as U2TMsgCommon; the fuzzy rank is UnityToTSDK.ReqFuzzyRank.</summary>
public enum u2t_cmd
{
    U2T_FUZZY_RANK = 213,
}
