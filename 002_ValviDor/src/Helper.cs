using System;
using Apollo;

/// <summary>
/// Small conversions shared by the lobby and the table.
/// </summary>
public static class Helper
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// A signed delta: 5 gives "+5", -5 gives "-5", 0 gives "0".
    /// </summary>
    public static string GetDeltaString(int delta)
    {
        return delta > 0 ? "+" + delta : delta.ToString();
    }

    public static TSDKPlatform ToTSDKPlatform(ApolloPlatform platform)
    {
        switch (platform)
        {
            case ApolloPlatform.Wechat:
                return TSDKPlatform.WeChat;
            case ApolloPlatform.QQ:
                return TSDKPlatform.QQ;
            case ApolloPlatform.Guest:
                return TSDKPlatform.Guest;
            default:
                return TSDKPlatform.NotSpecified;
        }
    }

    /// <summary>
    /// The token sent as "paytoken": QQ accounts have a pay token of their own, other accounts
    /// pay with their access token. Empty when the account holds none.
    /// </summary>
    public static string GetPayToken(ApolloAccountInfo info)
    {
        var token = info.GetToken(info.Platform == ApolloPlatform.QQ ? ApolloTokenType.Pay : ApolloTokenType.Access);
        return token != null && token.Value != null ? token.Value : string.Empty;
    }

    /// <summary>
    /// Unix seconds to local time.
    /// </summary>
    public static DateTime TimestampToDateTime(int timestamp)
    {
        return Epoch.AddSeconds(timestamp).ToLocalTime();
    }

    public static int DateTimeToTimestamp(DateTime time)
    {
        return (int)(time.ToUniversalTime() - Epoch).TotalSeconds;
    }

    /// <summary>
    /// Card rank as shown: 1 A, 11 J, 12 Q, 13 K, others as digits. Above 13 the count starts
    /// again (14 is A), as TweenNumber counts past K.
    /// </summary>
    public static string NumberToCard(int number)
    {
        if (number > 13)
        {
            number -= 13;
        }
        switch (number)
        {
            case 1:
                return "A";
            case 11:
                return "J";
            case 12:
                return "Q";
            case 13:
                return "K";
            default:
                return number.ToString();
        }
    }
}
