using Apollo;
using AOT;

namespace Apollo { 
/// <summary>
/// pay result
/// </summary>
public enum APO_PAY_RESULT
{
	/// <summary>
	/// Gift payment success is 10, not 0, and only the listed numbers are named.
	/// </summary>
	APO_PAYRESULT_ERROR = -1,
	APO_PAYRESULT_SUCC = 0,
	APO_PAYRESULT_CANCEL = 2,
	APO_PAYRESULT_PARAMERROR = 3,
	APO_PAYRESULT_FRIEND_SUCC = 10, // 赠送道具支付成功
};

/// <summary>
/// pay state
/// </summary>
public enum APO_PAY_STATUS
{
	/// <summary>
	/// Cancel is 1 here but 2 in APO_PAY_RESULT, so never cast one to the other.
	/// </summary>
	APO_PAYSTATE_PAYUNKOWN = -1,
	APO_PAYSTATE_PAYSUCC = 0,
	APO_PAYSTATE_PAYCANCEL = 1,
	APO_PAYSTATE_PAYERROR = 2,
};

/// <summary>
/// provide state
/// </summary>
public enum APO_PROVIDE_STATUS
{
	APO_PAYPROVIDESTATE_UNKOWN = -1,
	APO_PAYPROVIDESTATE_SUCC = 0,
};

public enum APO_PAY_MONTH_TYPE
{
	APO_SERVICETYPE_NORMAL = 1,
	APO_SERVICETYPE_RENEW = 2,
	APO_SERVICETYPE_UPGRADE = 3,
};

/// <summary>
/// monthProduct state
/// </summary>
public enum APO_PAY_MP_STATUS
{
	APO_PAY_MP_STATUS_SUCC,
	APO_PAY_MP_STATUS_ERR,
	APO_PAY_MP_STATUS_STOP
};
}
