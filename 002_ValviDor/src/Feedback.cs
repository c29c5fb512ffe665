/*
 * Runs the feedback panel. ShowFeedback spawns it under the UI root and names it after the prefab,
 * so the reply handlers can find it with GameObject.Find. Send_Click disables the button, then
 * AsyncSendFeedback appends the network type, escapes and size-checks the text, registers a
 * five-second reply handler and sends the message through TSDKWrapper. A success reply clears the
 * input, re-enables the button after three seconds and asks for a log upload half a second later.
 * A failure reply or a timeout re-enables the button at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;

public class Feedback : MonoBehaviour
{
    private const int FORUMID = 939;

    public UIInput content;
    public UIButton submitbutton;

    public GameObject ServiceContainer;

    public static void ShowFeedback()
    {
        UIRoot root = GameObject.FindObjectOfType<UIRoot>();

        GameObject prefab = (GameObject)Resources.Load("Prefabs/fankuiPanel");
        GameObject go = NGUITools.AddChild(root.transform.gameObject, prefab);
        // The reply handlers look the panel up by the name "fankuiPanel", so the instance must
        // carry the prefab's name.
        go.name = prefab.name;
    }

    private void Start()
    {
        IOSPrivateConfig iosPrivateConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        // Shows or hides the service area from IOSPrivateConfig's FeedbackService.Enabled flag.
        if (iosPrivateConfig.FeedbackService.Enabled)
        {
            ServiceContainer.SetActive(true);
        }
        else
        {
            ServiceContainer.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (TSDKWrapper.Instance != null)
        {
            // Removes the reply handler registered in AsyncSendFeedback; the Instance check lets
            // the panel be destroyed even when the wrapper is gone.
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.RspFeedbackResult);
        }
    }

    public void Callback_ShowSuccess()
    {
        content.value = string.Empty;
        // After a success the button stays disabled for three more seconds, which spaces out
        // repeated submissions.
        EnableSendButtonAfterInterval();
        Prompt.Show("发送成功", Prompt.PromptPosition.CENTER, false);
        UploadLogAfterInterval();
    }

    public void Callback_ShowFailure()
    {
        EnableSendButtonImmediately();
        Prompt.Show("发送失败，请稍后重试", Prompt.PromptPosition.CENTER, false);
    }

    public void Close_Click()
    {
        Prompt.ClearAll();
        DestroyImmediate(this.gameObject);
        Setting.ShowSetting(false);
    }

    public void Send_Click()
    {
        DisableSendButton();

        // Empty text is not sent, and the button comes back only after the three-second delay.
        if (content.value.Length > 0)
        {
            AsyncSendFeedback(content.value);
        }
        else
        {
            Prompt.Show("您输入的反馈内容为空", Prompt.PromptPosition.CENTER, false);
            EnableSendButtonAfterInterval();
        }
    }

    private void DisableSendButton()
    {
        submitbutton.isEnabled = false;
    }

    private void EnableSendButtonAfterInterval()
    {
        // Invoke finds the method by its name string, so renaming EnableSendButtonImmediately
        // would silently stop the button from coming back.
        Invoke("EnableSendButtonImmediately", 3f);
    }

    private void EnableSendButtonImmediately()
    {
        submitbutton.isEnabled = true;
    }

    private void UploadLogAfterInterval()
    {
        Invoke("UploadLogImmediately", 0.5f);
    }

    private void UploadLogImmediately()
    {
        TSDKMessage.U2TMsgCommon uploadMsg;
        uploadMsg.cmdId = (int)TSDKMessage.UnityToTSDK.UploadLog;
        TSDKWrapper.Instance.OnTSDKMessage(uploadMsg);
    }

    private void AsyncSendFeedback(string content)
    {
        string network;

        switch (LocalStorage.CurrentApn)
        {
            case LocalStorage.ENetworkType.ENetworkNone:
                network = "Unreachable";
                break;
            case LocalStorage.ENetworkType.ENetworkWiFi:
                network = "Wi-Fi";
                break;
            case LocalStorage.ENetworkType.ENetwork2G:
            case LocalStorage.ENetworkType.ENetwork3G:
            case LocalStorage.ENetworkType.ENetwork4G:
                network = "移动网络";
                break;
            default:
                network = "Unknown";
                break;
        }

        // Example: "hi" sent on Wi-Fi becomes "hi\nNetwork: Wi-Fi" before escaping.
        content += string.Format("\nNetwork: {0}", network);

        // HTML escaping must come first: urlencode would turn the '&' and ';' of "&#60;" into
        // "%26#60%3b", and escaping in the other order would mangle the '%' codes.
        content = urlencode(htmlspecialchars(content));

        // The terminating '\0' counts toward the byte check below, so the escaped text may use at
        // most 1199 UTF-8 bytes.
        content += '\0';
        byte[] contentBytes = Encoding.UTF8.GetBytes(content.ToCharArray());

        // Escaping grows the text before this check: a single '<' becomes the nine bytes
        // "%26#60%3b", and each Chinese character takes three bytes.
        if (contentBytes.Length > 1200)
        {
            Prompt.Show("您输入的内容过长", Prompt.PromptPosition.CENTER, false);
            EnableSendButtonAfterInterval();
            return;
        }

        TSDKMessage.U2TMsgSendFeedback sendFeedbackMsg;
        sendFeedbackMsg = new TSDKMessage.U2TMsgSendFeedback();
        sendFeedbackMsg.cmdId = (int)TSDKMessage.UnityToTDR.ReqFeedback; // 12;
        sendFeedbackMsg.content = TSDKWrapper.GetBytes(content, 1200);
        sendFeedbackMsg.fid = FORUMID;

        string ipAddress = string.Empty;
        // Produces text such as "Model (1334 x 750) OS", built from the device model, the current
        // screen resolution and the OS string.
        string deviceInfo = string.Format("{0} ({1} x {2}) {3}", SystemInfo.deviceModel, Screen.currentResolution.width, Screen.currentResolution.height, SystemInfo.operatingSystem);
        sendFeedbackMsg.ipAddr = TSDKWrapper.GetBytes(ipAddress, 128);
        sendFeedbackMsg.deviceInfo = TSDKWrapper.GetBytes(deviceInfo, 512);

        /** 注册事件处理方法，仅在 5 秒以内有效 */
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgFeedbackResult>(TSDKMessage.TSDKToUnity.RspFeedbackResult,
        (contextId, feedbackMsg) => {
            // The panel may have been closed while waiting; with no panel found, the reply is
            // dropped.
            GameObject go = GameObject.Find("fankuiPanel");
            if (!go) {
                return;
            }
            string response = TSDKWrapper.GetString(feedbackMsg.szContent, 0);
            bool success = JudgeJsonRstValue(response);
            Logger.Log("Feedback interface returns: " + response + " (success: " + success + ")");
            Feedback feedback = go.GetComponent<Feedback>();
            if (success) {
                feedback.Callback_ShowSuccess();
            }
            else {
                feedback.Callback_ShowFailure();
            }
        },
        () => {
            // This is the timeout branch: no reply within 5 seconds counts as a failure and
            // re-enables the button at once.
            GameObject go = GameObject.Find("fankuiPanel");
            if (!go) {
                return;
            }
            Feedback feedback = go.GetComponent<Feedback>();
            feedback.Callback_ShowFailure();
        },
        5);

        // The handler is registered before the send, so a fast reply cannot arrive before there is
        // a handler for it.
        TSDKWrapper.Instance.OnTSDKMessage(sendFeedbackMsg);
    }

    private bool JudgeJsonRstValue(string textJson)
    {
        try
        {
            Dictionary<string, object> decode = Json.Deserialize(textJson) as Dictionary<string, object>;
            // Example: {"ret":0} gives true and {"ret":5} gives false. A missing "ret", a reply
            // that is not a JSON object, or a ret parsed as a double such as 0.0 all throw, so
            // they return false.
            long ret = (long)decode["ret"];
            if (ret == 0)
            {
                return true;
            }
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private string htmlspecialchars(string str)
    {
        char[] specialCode = new char[] { '&', '"', '\'', '<', '>' };
        for (int i = 0; i < specialCode.Length; i++)
        {
            // For example '<' becomes "&#60;". '&' is replaced first so the new entities are not
            // escaped a second time.
            str = str.Replace(specialCode[i].ToString(), "&#" + Convert.ToInt32(specialCode[i]).ToString() + ";");
        }

        return str;
    }

    private string urlencode(string str)
    {
        char[] specialCode = new char[] { '$', '&', '+', ',', '/', ':', ';', '=', '?', '@' };
        for (int i = 0; i < specialCode.Length; i++)
        {
            // Each character becomes its code as two lowercase hex digits; for example, '/' (47)
            // becomes "%2f". '%' is not in the list, so a '%' typed by the user passes through
            // unchanged.
            str = str.Replace(specialCode[i].ToString(), "%" + Convert.ToByte(specialCode[i]).ToString("x2"));
        }

        return str;
    }
}
