using UnityEngine;
using Apollo;
using TSDKMessage;
using ValviDor.Model;

/// <summary>
/// The scene between sign-in and the lobby: hands the signed-in account to the game hall, waits
/// for its login to end, downloads the configs and loads the lobby. A sign-in made on the login
/// screen itself (CtLogin, no Apollo account) arrives here when its login has ended.
/// </summary>
public class Loading : MonoBehaviour
{
    void Start()
    {
        ApolloAccountInfo account = LoginManager.GetAccountInfo();
        if (account == null)
        {
            OnLoginEnd();
            return;
        }
        LocalStorage.Reset();
        TSDKWrapper tsdk = TSDKWrapper.Instance;
        tsdk.RegisterMessageHandler(TSDKToUnity.RspGameLoginEnd, true, OnLoginEnd);
        tsdk.OnTSDKMessage(new U2TMsgInitialize
        {
            cmdId = (int)UnityToTSDK.Initialize,
            gameId = ValviDorPublicDefine.GAMEID,
            ver = TSDKWrapper.GetBytes(CurrentBundleVersion.VERSION, 32)
        });
        tsdk.OnTSDKMessage(new U2TMsgSetAppInfo
        {
            cmdId = (int)UnityToTSDK.SetAppInfo,
            platform = TSDKWrapper.GetBytes(Application.platform.ToString(), 128),
            version = TSDKWrapper.GetBytes(CurrentBundleVersion.VERSION, 128)
        });
        tsdk.OnTSDKMessage(new U2TMsgSetLoginInfo
        {
            cmdId = (int)UnityToTSDK.SetLoginInfo,
            loginType = (sbyte)Helper.ToTSDKPlatform(account.Platform),
            appId = TSDKWrapper.GetBytes(AppId(account.Platform), 32),
            openId = TSDKWrapper.GetBytes(account.OpenId, 129),
            accessToken = TSDKWrapper.GetBytes(account.GetToken(ApolloTokenType.Access).Value, 1025),
            pf = TSDKWrapper.GetBytes(account.Pf, 129),
            pfKey = TSDKWrapper.GetBytes(account.PfKey, 129),
            qqPayToken = TSDKWrapper.GetBytes(Helper.GetPayToken(account), 256),
            fromGameCenter = LocalStorage.LoginFromWXGameCenter
        });
        tsdk.OnTSDKMessage(new U2TMsgCommon { cmdId = (int)UnityToTSDK.GameLoginBegin });
    }

    static string AppId(ApolloPlatform platform)
    {
        switch (platform)
        {
            case ApolloPlatform.QQ: return ValviDorPublicDefine.QQAPPID;
            case ApolloPlatform.Wechat:
            case ApolloPlatform.QRWechat: return ValviDorPublicDefine.WXAPPID;
            default: return ValviDorPublicDefine.GUESTAPPID;
        }
    }

    void OnLoginEnd()
    {
        // The session's notices (table players, balance changes, logout reasons) are handled from
        // here on.
        OtherMsgCenter center = OtherMsgCenter.Instance;
        ConfigProvider.OnConfigFileReloaded += OnConfigLoaded;
        foreach (ConfigProvider.Entry entry in ConfigProvider.Entries)
        {
            ConfigProvider.Instance.DownloadConfig(entry);
        }
    }

    void OnConfigLoaded(string fileName, ushort stuffID)
    {
        if (!ConfigProvider.Instance.Loaded) return;
        ConfigProvider.OnConfigFileReloaded -= OnConfigLoaded;
        Application.LoadLevel("XuanChang");
    }

    void OnDestroy()
    {
        ConfigProvider.OnConfigFileReloaded -= OnConfigLoaded;
    }
}
