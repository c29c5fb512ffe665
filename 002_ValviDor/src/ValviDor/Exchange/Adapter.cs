/*
 * Connects the exchange feature to two back ends. RegisterInfoGet and RegisterInfoPut post cmd=101
 * and cmd=102 to the RegisterInfo CGI through CGIManager and parse a MiniJSON reply.
 * ItemExchangeExecute and ItemExchangeGetRecord register a TSDK message handler with a limit
 * argument of 5 and then send a packed request struct. Successful get and put calls store the
 * PersonalInfo in Data.Info, which ItemExchangeExecute later reads for delivery-type entries. The
 * sequential Pack = 1 structs and the IE_ size constants define the byte layout exchanged with
 * TSDK.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiniJSON;

namespace ValviDor.Exchange
{
    public static class Adapter
    {
        private const string LOG_PREFIX = "Exchange, Adpt: ";

        /// <summary>
        /// Fixed array sizes used both as SizeConst for the ByValArray fields below and as the size
        /// argument to TSDKWrapper.GetBytes when strings are packed.
        /// </summary>
        public const int IE_MAX_PHONE_NUM = 20;
        public const int IE_MAX_IDCARD_NUM = 20;
        public const int IE_MAX_TRANS_LEN = 100;
        public const int IE_MAX_DESC_LENTH = 128;
        public const int IE_MAX_EXCHANGE_RECORD_NUM = 500;
        public const int IE_MAX_NAME_NUM = 128;

        /// <summary>
        /// isSet false comes with a null info (reply result 0 with ret 2007); isSet true carries
        /// the decoded PersonalInfo.
        /// </summary>
        public delegate void GetPersonalInfoSuccess(bool isSet, PersonalInfo info);

        /// <summary>
        /// 抓取当前登录账户的个人信息，包括真实姓名、QQ 号、手机号，以及判断个人信息是否设置。
        /// </summary>
        public static void RegisterInfoGet(GetPersonalInfoSuccess onSuccess, Action onFailure = null)
        {
            var postData = "cmd=101";
            CGIManager.RequestCgi(
                CGIType.Normal,
                "/cgi-bin/CommonMobileCGI/Mobile_HappyDDZ_Activity_RegisterInfo",
                postData,
                TSDKMessage.UnityToTSDK.ItemExchangeRegisterInfoGet,
                TSDKMessage.TSDKToUnity.RspItemExchangeRegisterInfoGet,
                cgiResults =>
                {
                    // MiniJSON returns integers as long, hence the long casts; uin is narrowed
                    // from long to uint.
                    var result = MiniJSON.Json.Deserialize(cgiResults) as Dictionary<string, object>;
                    var resultCode = (long)result["result"];
                    var resultString = (string)result["resultstr"];
                    var ret = (long)result["ret"];
                    var uin = (uint)(long)result["uin"];
                    // Tested before the general failure check, so result 0 with ret 2007 goes to
                    // onSuccess(false, null) instead of onFailure.
                    if (resultCode == 0 && ret == 2007)
                    {
                        if (onSuccess != null)
                        {
                            onSuccess(false, null);
                        }
                    }
                    else if (resultCode != 0 || ret != 0)
                    {
                        Logger.Log(
                            "Exchange, Adpt: RegisterInfoGet FAILED, Result: {0} {1} {2}",
                            resultCode, ret, resultString);
                        if (onFailure != null)
                        {
                            onFailure();
                        }
                    }
                    else
                    {
                        var infoBase64 = (string)result["info"];
                        PersonalInfo info = null;
                        // A decode error is reported as failure and returns early, so Data.Info
                        // keeps its old value and onSuccess is not called.
                        try
                        {
                            info = PersonalInfo.FromBase64(infoBase64);
                            Data.Info = info;
                        }
                        catch (Exception ex)
                        {
                            Logger.Log("Exchange, Adpt: RegisterInfoGet FAILED, decoding error {0}", ex.Message);
                            if (onFailure != null)
                            {
                                onFailure();
                            }
                            return;
                        }

                        Logger.Log("Exchange, Adpt: RegisterInfoGet OK.");
                        if (onSuccess != null)
                        {
                            onSuccess(true, info);
                        }
                    }
                },
                () =>
                {
                    Logger.Log("Exchange, Adpt: RegisterInfoGet FAILED.");
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                });
        }

        /// <summary>
        /// 提交当前登录账户的个人信息，将真实姓名、QQ 号、手机号保存到服务器。
        /// </summary>
        public static void RegisterInfoPut(PersonalInfo personalInfo, Action onSuccess, Action onFailure = null)
        {
            // The info travels Base64-encoded in the form body; Data.Info is replaced only after
            // the server answers result 0 and ret 0.
            var postData = "cmd=102&info=" + personalInfo.GetBase64();
            CGIManager.RequestCgi(
                CGIType.Normal,
                "/cgi-bin/CommonMobileCGI/Mobile_HappyDDZ_Activity_RegisterInfo",
                postData,
                TSDKMessage.UnityToTSDK.ItemExchangeRegisterInfoPut,
                TSDKMessage.TSDKToUnity.RspItemExchangeRegisterInfoPut,
                cgiResults =>
                {
                    var result = MiniJSON.Json.Deserialize(cgiResults) as Dictionary<string, object>;
                    var resultCode = (long)result["result"];
                    var resultString = (string)result["resultstr"];
                    var ret = (long)result["ret"];
                    var uin = (uint)(long)result["uin"];
                    if (resultCode != 0 || ret != 0)
                    {
                        Logger.Log(
                            "Exchange, Adpt: RegisterInfoPut FAILED, Result: {0} {1} {2}",
                            resultCode, ret, resultString);
                        if (onFailure != null)
                        {
                            onFailure();
                        }
                    }
                    else
                    {
                        Logger.Log("Exchange, Adpt: RegisterInfoPut OK.");
                        Data.Info = personalInfo;
                        if (onSuccess != null)
                        {
                            onSuccess();
                        }
                    }
                },
                () =>
                {
                    Logger.Log("Exchange, Adpt: RegisterInfoPut FAILED.");
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                });
        }

        /// <summary>
        /// 执行兑换。
        /// <para>请注意兑换时使用的 QQ 号和手机号，并非 <see cref="PersonalInfo"/> 中存储的 QQ 号和手机号。</para>
        /// <para>兑换会话（<see cref="Config.Exchange.Entry"/>）的类型为【实物】时，使用 <see cref="PersonalInfo"/> 中存储的值。</para>
        /// <para>兑换会话（<see cref="Config.Exchange.Entry"/>）的类型为【话费】或【Q 币】时，使用由用户在 <see cref="ConfirmPhoneQQPopup"/> 中输入的值，</para>
        /// <para>其中文本框的初始填充值为 <see cref="PersonalInfo"/> 中存储的值，并且仅在用户提交兑换时使用文本框中的值。</para>
        /// <para>兑换完毕之后，<see cref="PersonalInfo"/> 中存储的值不会发生改变。</para>
        /// </summary>
        public static void ItemExchangeExecute(Config.Exchange.Entry entry, string specifyPhone, string specifyQQ, Action onSuccess, Action<int?, string> onFailure = null)
        { 
            // The handler is registered before the request is sent, so it is in place when the
            // reply arrives. nResultID 0 is success; any other code is passed to onFailure
            // together with the decoded szDesc text.
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UItemExchange>(
                TSDKMessage.TSDKToUnity.OnNotifyItemExchangeExecute,
                (ILen, message) =>
                {
                    if (message.nResultID == 0)
                    {
                        Logger.Log("Exchange, Adpt: item exchange OK.");
                        if (onSuccess != null)
                        {
                            onSuccess();
                        }
                    }
                    else
                    {
                        Logger.Log("Exchange, Adpt: item exchange FAILED. ({0})", message.nResultID);
                        if (onFailure != null)
                        {
                            var description = TSDKWrapper.GetString(message.szDesc);
                            onFailure(message.nResultID, description);
                        }
                    }
                },
                () =>
                {
                    Logger.Log("Exchange, Adpt: item exchange FAILED.");
                    if (onFailure != null)
                    {
                        onFailure(null, null);
                    }
                }, 5);

            // Delivery entries take phone, QQ and ID card from Data.Info, so RegisterInfoGet or
            // RegisterInfoPut must have filled it first. Other types use the caller's values with
            // an empty ID card.
            string phone, qq, idCard;
            if (entry.Type == Config.Exchange.Types.TYPE_DELIVERY)
            {
                var info = Data.Info;
                phone = info.Phone;
                qq = info.QQNum;
                idCard = info.IDCard;
            }
            else
            {
                phone = specifyPhone != null ? specifyPhone : string.Empty;
                // A missing QQ becomes "0" so UInt32.Parse below receives a number; a missing
                // phone becomes an empty string with length 0.
                qq = specifyQQ != null ? specifyQQ : "0";
                idCard = string.Empty;
            }
                		
			var req = new U2TItemExchange();
			req.cmdId = (int)TSDKMessage.UnityToTSDK.ItemExchange;
			req.iExchangeID = entry.ID;
			req.iSourceItemID = entry.UseItemID;
			req.iSourceItemNum = entry.UseItemCount;
			req.iDestItemID = entry.UseItemID;
			req.iDestItemNum = 1;
			// Each length field carries the string's character count, cast to short, next to its
			// fixed-size byte array.
			req.nIDCardLen = (short)idCard.Length;
			req.szIDCard = TSDKWrapper.GetBytes(idCard, IE_MAX_IDCARD_NUM);
			req.nPhoneNumLen = (short)phone.Length;
			req.szPhoneNum = TSDKWrapper.GetBytes(phone, IE_MAX_PHONE_NUM);
            req.dwQQNum = UInt32.Parse(qq);
            Logger.Log("Exchange, Adpt: item exchange Request: {0}x{1} => {2}x{3}",
			    req.iSourceItemID, req.iSourceItemNum, req.iDestItemID, req.iDestItemNum);
            Logger.Log("Exchange, Adpt: item exchange Request: idcard: {0}({1}), phone: {2}({3}), qq: {4}",
                idCard, req.nIDCardLen, phone, req.nPhoneNumLen, req.dwQQNum);
			TSDKWrapper.Instance.OnTSDKMessage(req);
        }
        /// <summary>
        /// Asks for records from startFrom to startFrom + loadCount; for example, 0 and 20 send
        /// iFrom 0 and iTo 20. onFinally runs after onSuccess or onFailure on all three paths,
        /// including the time limit.
        /// </summary>
        public static void ItemExchangeGetRecord(int startFrom, int loadCount, Action<T2UFetchExchangeRecord> onSuccess, Action<int?, string> onFailure = null, Action onFinally = null)
        {
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UFetchExchangeRecord>(
                TSDKMessage.TSDKToUnity.OnNotifyItemExchangeGetRecord,
                (ILen, message) =>
				{
					if (message.nResultID == 0)
					{
                        Logger.Log("Exchange, Adpt: exchange record OK.");
                        // nRecordNum is clamped to the real array length so the loop below cannot
                        // index past astExchangeRecord; a null array clamps it to 0.
                        var recordCapacity = message.astExchangeRecord != null ? message.astExchangeRecord.Length : 0;
                        if (message.nRecordNum > recordCapacity)
                        {
                            message.nRecordNum = (short)recordCapacity;
                        }
						for (int i = 0; i < message.nRecordNum; i++)
						{
							// Each record's name and description buffers get a zero byte at their
							// stated length, so later string reads stop there.
							TerminateAt(message.astExchangeRecord[i].szItemDesc, message.astExchangeRecord[i].nItemDescLen);
                            TerminateAt(message.astExchangeRecord[i].szName, message.astExchangeRecord[i].nNameLen);
                        }
                        if (onSuccess != null)
                        {
                            onSuccess(message);
                        }
                        if (onFinally != null)
                        {
                            onFinally();
                        }
                    }
					else
					{
                        Logger.Log("Exchange, Adpt: exchange record FAILED. ({0})", message.nResultID);
                        if (onFailure != null)
                        {
					        var description = TSDKWrapper.GetString(message.szDesc);
					        onFailure(message.nResultID, description);
                        }
                        if (onFinally != null)
                        {
                            onFinally();
                        }
                    }
                },
                () =>
                {
                    Logger.Log("Exchange, Adpt: exchange record FAILED.");
                    if (onFailure != null)
                    {
					    onFailure(null, null);
                    }
                    if (onFinally != null)
                    {
                        onFinally();
                    }
                }, 5);

		    var req = new U2TFetchExchangeRecord();
		    req.cmdId = (int)TSDKMessage.UnityToTSDK.ItemExchangeGetRecord;
            req.iFrom = startFrom;
            req.iTo = startFrom + loadCount;
            Logger.Log("Exchange, Adpt: exchange record Request: From {0} to {1}", req.iFrom, req.iTo);
		    TSDKWrapper.Instance.OnTSDKMessage(req);
        }

        /// <summary>
        /// Writes 0 at buffer[length] only when that index lies inside the buffer. A null buffer, a
        /// negative length, or a length at or past the end leaves it untouched. For example, length
        /// 5 in a 128-byte buffer zeroes byte 5.
        /// </summary>
        private static void TerminateAt(byte[] buffer, short length)
        {
            if (buffer != null && length >= 0 && length < buffer.Length)
            {
                buffer[length] = 0;
            }
        }
			
		/// <summary>
		/// Exchange request sent to TSDK. Fields are packed without padding in declaration order,
		/// so reordering or resizing any field changes the bytes TSDK reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct U2TItemExchange
		{
			public int cmdId;
			public int iExchangeID;
			public int iSourceItemNum;
			public int iSourceItemID;
			public int iDestItemNum;
			public int iDestItemID;
			public short nPhoneNumLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_PHONE_NUM)]
			public byte[] szPhoneNum;
			public short nIDCardLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_IDCARD_NUM)]
			public byte[] szIDCard;
			public uint dwQQNum;
		}
		
		/// <summary>
		/// Exchange reply; nResultID 0 is treated as success, and szDesc supplies the text passed
		/// to onFailure otherwise.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct T2UItemExchange
		{
			public short nResultID;
			public short nTransLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_TRANS_LEN)]
			public byte[] szTransparent;
			
			public int iSourceItemID;
			public int iSourceItemRemain;
			public int iDestItemID;
			public int iDestItemNum;

			public short nDescLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_DESC_LENTH)]
			public byte[] szDesc;
		}
		
		/// <summary>
		/// Record range as filled in by ItemExchangeGetRecord from startFrom and loadCount.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct U2TFetchExchangeRecord
		{
			public int cmdId;
			public int iFrom;
			public int iTo;
		}
		
		/// <summary>
		/// Record reply. nRecordNum, clamped in ItemExchangeGetRecord, tells how many leading
		/// entries of astExchangeRecord are read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct T2UFetchExchangeRecord
		{
			public short nResultID;
			public short nTransLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_TRANS_LEN)]
			public byte[] szTransparent;
            public short nDescLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_DESC_LENTH)]
			public byte[] szDesc;

			public short nTotalRecordNum;
			public int iFrom;
			public int iTo;
			public short nRecordNum;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_EXCHANGE_RECORD_NUM)]
			public T2UExchangeRecord[] astExchangeRecord;
		}
		
		/// <summary>
		/// One record; nNameLen and nItemDescLen mark the used part of szName and szItemDesc, where
		/// TerminateAt writes the zero byte.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct T2UExchangeRecord
		{
			public uint dwTime;
			public short nNameLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_NAME_NUM)]
			public byte[] szName;
			public short nItemDescLen;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = IE_MAX_DESC_LENTH)]
			public byte[] szItemDesc;
			public int iReserve1;
			public int iReserve2;
		}
	}
}
