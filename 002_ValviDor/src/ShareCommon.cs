/*
 * Captures the on-screen area of the Image texture and shares it as a photo on the login platform,
 * either to a session or to the SNS feed. OnEnable and OnDisable keep OnShare subscribed to the
 * Apollo share event while the component is active. CheckShare stops with a not-installed alert
 * when the platform app is missing; otherwise it starts ExecuteShare. ExecuteShare records the
 * target in lastRequestIsSession. When the result arrives, OnShare reads that target to disable
 * the SNS button, set the static HasSharedToSns and report the share type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Apollo;
using GamePluginInterface;
using UnityEngine;
using Ver;
using ValviDor.Report;

public class ShareCommon : MonoBehaviour {
    public UITexture Image;
    public UIButton SnsButton;

    /// <summary>
    /// Target of the latest share, read by OnShare. A second share started before the first result
    /// arrives overwrites it.
    /// </summary>
    private bool lastRequestIsSession;

    public static bool HasSharedToSns { get; private set; }
	/// <summary>
	/// Write-only. Setting it to false clears HasSharedToSns; setting it to true leaves
	/// HasSharedToSns as it is.
	/// </summary>
	public static bool HasShowShareOnce { set { if(!value) HasSharedToSns = false; } }

	public void OnEnable()
    {
        IApolloSnsService apolloSns = (IApollo.Instance.GetService(ApolloServiceType.Sns) as IApolloSnsService);
        apolloSns.onShareEvent += OnShare;
    }

    public void OnDisable()
    {
        IApolloSnsService apolloSns = (IApollo.Instance.GetService(ApolloServiceType.Sns) as IApolloSnsService);
        apolloSns.onShareEvent -= OnShare;
        
    }

    public void CheckShare(bool isSession, Action captureBegan = null, Action captureEnd = null)
    {
        IApolloAccountService accountService = IApollo.Instance.GetAccountService();
        ApolloAccountInfo account = new ApolloAccountInfo();
        IApollo.Instance.GetAccountService().GetRecord(ref account);
        if (!accountService.IsPlatformInstalled(account.Platform))
        {
            Alert.ShowPlatformNotInstallAlert(account.Platform);
            return;
        }

        StartCoroutine(ExecuteShare(isSession, captureBegan, captureEnd));
    }

    public IEnumerator ExecuteShare(bool isSession, Action captureBegan, Action captureEnd)
    {
        // captureBegan runs before the frame wait, so a caller can change the UI that then gets
        // captured.
        if (null != captureBegan)
        {
            captureBegan();
        }
        Logger.Log("MATCH [Share] ExecuteShare");

        // ReadPixels reads the rendered frame, so capture waits until the frame has finished
        // rendering.
        yield return new WaitForEndOfFrame();
        int width = Image.width;
        int height = Image.height;
        Vector3 position = Image.transform.localPosition;
        Camera camera = FindObjectOfType<Camera>();

        // The capture rectangle is the Image's local rect inset by 5 units on each side, mapped
        // through the parent to world space and then to screen pixels. Example: a 400 by 300 image
        // centred at 0,0 gives corners -195,-145 and 195,145 before conversion.
        const int CAPTURE_SPACING = 5;
        Vector3 capturePositionLD = camera.WorldToScreenPoint(Image.transform.parent.TransformPoint(new Vector3(position.x - width / 2 + CAPTURE_SPACING, position.y - height / 2 + CAPTURE_SPACING, position.z)));
        Vector3 capturePositionRU = camera.WorldToScreenPoint(Image.transform.parent.TransformPoint(new Vector3(position.x + width / 2 - CAPTURE_SPACING, position.y + height / 2 - CAPTURE_SPACING, position.z)));
        int captureWidth = (int)(capturePositionRU.x - capturePositionLD.x);
        int captureHeight = (int)(capturePositionRU.y - capturePositionLD.y);

        Texture2D tex = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(capturePositionLD.x, capturePositionLD.y, captureWidth, captureHeight), 0, 0);
        tex.Apply();

        if (null != captureEnd)
        {
            captureEnd();
        }
        Logger.Log("MATCH [Share] captureEnd");

        // Only the PNG bytes are kept; the texture is destroyed right away.
        byte[] data = tex.EncodeToPNG();
        UnityEngine.Object.Destroy(tex);
        tex = null;

        lastRequestIsSession = isSession;

        IApolloSnsService apolloSns = (IApollo.Instance.GetService(ApolloServiceType.Sns) as IApolloSnsService);
        // On QQ, the PNG is written to a file named with the current tick count and sent by path,
        // to QQ or QZone. Otherwise the bytes go straight to a WeChat friend or the timeline.
        if (LoginManager.CurrentPlatform == ApolloPlatform.QQ)
        {
            ApolloShareScene scene = isSession ? ApolloShareScene.QQ : ApolloShareScene.QZone;
            string imagePath = Application.persistentDataPath + "/share" + DateTime.Now.Ticks.ToString() + ".png";
            File.WriteAllBytes(imagePath, data);
            apolloSns.SendToQQWithPhoto(scene, imagePath);
        }
        else
        {
            ApolloShareScene scene = isSession ? ApolloShareScene.WEIXIN_FRIEND : ApolloShareScene.WEIXIN_TIMELINE;
            apolloSns.SendToWeixinWithPhoto(scene,
                                            "MSG_SHARE_WIN",
                                            data,
                                            data.Length,
                                            string.Empty,
                                            "WECHAT_SNS_JUMP_APP");
        }
    }

    private void OnShare(ApolloShareResult shareResponseInfo)
    {
        // Only a successful SNS share disables the button and sets the static flag. Session shares
        // never do.
        if (!lastRequestIsSession && shareResponseInfo.result == ApolloResult.Success)
        {
            SnsButton.isEnabled = false;
			HasSharedToSns = true;
        }
        // The reported type depends on the platform and on the target recorded when the share
        // started.
        if (shareResponseInfo.result == ApolloResult.Success)
        {
            UserBehavior.ShareType type;

            if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.QQ)
            {
                if (lastRequestIsSession)
                {
                    type = UserBehavior.ShareType.QQpointtopoint;
                }
                else
                {
                    type = UserBehavior.ShareType.Qzone;
                }
            }
            else
            {
                if (lastRequestIsSession)
                {
                    type = UserBehavior.ShareType.WCpointtopoint;
                }
                else
                {
                    type = UserBehavior.ShareType.WCtimeline;
                }
            }
            UserBehavior.Share(type);
        }
    }
}
