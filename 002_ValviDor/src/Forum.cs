using System;
using System.Text;
using Apollo;

/// <summary>
/// Opens the forum in the Apollo browser, passing login details through the opencode parameter.
/// </summary>
public static class Forum
{
    public static void Show()
    {
        try
        {
            IApolloCommonService apolloCommonService = IApollo.Instance.GetService((int)ApolloServices.CommonService) as IApolloCommonService;
            apolloCommonService.OpenUrl(ConstructURL());
        }
        catch (InvalidOperationException)
        {
            Logger.Log("Setting, Forum: Error displaying forum.");
        }
    }

    // Construct the URL to open with the Apollo Browser
    private static string ConstructURL()
    {
        ApolloAccountInfo apolloAccountInfo = LoginManager.GetAccountInfo();
        if (apolloAccountInfo == null)
        {
            /** NIL_POINTER_ERROR */
            throw new InvalidOperationException();
        }

        StringBuilder loginInfo = new StringBuilder();
        string template = "{0},{1},{2},{3}";

        // On platforms other than QQ and Wechat loginInfo stays empty, so opencode is empty as
        // well.
        if (apolloAccountInfo.Platform == ApolloPlatform.QQ)
        {
            loginInfo.AppendFormat(template, apolloAccountInfo.OpenId, apolloAccountInfo.GetToken(ApolloTokenType.Access).Value, "YOUR_QQ_APP_ID", 1);
        } else if (apolloAccountInfo.Platform == ApolloPlatform.Wechat) {
            loginInfo.AppendFormat(template, apolloAccountInfo.OpenId, apolloAccountInfo.GetToken(ApolloTokenType.Access).Value, "YOUR_WECHAT_APP_ID", 2);
        }

        // Base64 '=' and '+' are later encoded, so a '+' is not read as a space; '/' is left raw
        // in the URL.
        string encodedLoginInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(loginInfo.ToString()));
        StringBuilder url = new StringBuilder();
        url.Append(@"https://forum.example/forum.php?mod=forumdisplay");
        url.AppendFormat(@"&fid={0}&ADTAG={1}&opencode={2}", 56672, UrlEncodeSpecifiedCharactersOnly("game.app.hlsj"), UrlEncodeSpecifiedCharactersOnly(encodedLoginInfo));
        return url.ToString();
    }

    // Url encode of C#
    // It converts only '=' and '+' to '%3D' and '%2B', for simple and escaping
    private static string UrlEncodeSpecifiedCharactersOnly(string param)
    {
        StringBuilder SpecifiedEncodedUrl = new StringBuilder(param);
        SpecifiedEncodedUrl.Replace("=", "%3D");
        SpecifiedEncodedUrl.Replace("+", "%2B");
        return SpecifiedEncodedUrl.ToString();
    }
}
