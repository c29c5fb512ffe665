using System;
using Apollo;

/// <summary>
/// Pays through Midas for the signed-in account: diamonds, or the QQ membership (VIP, SVIP).
/// </summary>
public class PayWrapper
{
    private static PayWrapper instance;
    public static PayWrapper Instance
    {
        get { return instance ?? (instance = new PayWrapper()); }
    }

    /// <summary>
    /// A null count lets the player choose the amount in the pay window. onDone runs when the window
    /// closes, paid or not, because callers refresh the balance and hide their loading layer there.
    /// </summary>
    public void GetDiamond(string count, Action onDone)
    {
        Pay("diamond", count ?? string.Empty);
        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// kind: 0 VIP open, 1 VIP renew, 2 SVIP open, 3 SVIP renew. Opening SVIP as a VIP member is an
    /// upgrade. On success ok gets the mobile client type 64, the QQ account type, status 1, the
    /// membership (1 VIP, 2 SVIP) and the month type that was paid.
    /// </summary>
    public void PayVIP(QQPrivilege.NotifySucc ok, Action onFail, int kind, bool isVip, bool isSVip)
    {
        bool svip = kind >= 2;
        APO_PAY_MONTH_TYPE monthType = APO_PAY_MONTH_TYPE.APO_SERVICETYPE_NORMAL;
        if (kind == 1 || kind == 3)
        {
            monthType = APO_PAY_MONTH_TYPE.APO_SERVICETYPE_RENEW;
        }
        else if (svip && isVip && !isSVip)
        {
            monthType = APO_PAY_MONTH_TYPE.APO_SERVICETYPE_UPGRADE;
        }
        if (Pay(svip ? "svip" : "vip", monthType.ToString()))
        {
            ok(64, (int)TSDKPlatform.QQ, 1, svip ? 2 : 1, (int)monthType);
        }
        else if (onFail != null)
        {
            onFail();
        }
    }

    private bool Pay(string product, string amount)
    {
        ApolloAccountInfo info = LoginManager.GetAccountInfo();
        if (info == null)
        {
            Logger.Log("PayWrapper: no signed-in account, " + product + " not paid");
            return false;
        }
        return Midas.MidasPay.Pay(info.OpenId, Helper.GetPayToken(info), info.Pf, info.PfKey, product, amount);
    }
}
