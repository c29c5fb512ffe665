/*
 * Runs the in-game chat panel and the speech bubbles shown above players. SwitchChatSection builds
 * the panel from prefabs: preset phrases from ChatConfig, a grid of face sprites, and, in friend
 * rooms only, a free-text input. Phrase and face clicks go to SendChatMessage, and typed text goes
 * to AsyncSendChat. Both build a U2TMsgChat and either send it through TSDKWrapper or, when the
 * player is off-table or seat 1 has left a friend room, show it locally at once. Chat received
 * from TSDK arrives in OnChatMessage, and all paths end in HandleChatMessage, which draws a bubble
 * and plays a phrase's voice clip.
 */
using System;
using System.Text;
using System.Linq;

using UnityEngine;
using ValviDor.Model;



/// <summary>
/// 聊天助手
/// </summary>
public static class ChatConfig
{
    /// <summary>
    /// The number of face sprites, named "chat_face_0" onward. ShowBubble also rejects any talkId
    /// at or above this value, whatever the chat type.
    /// </summary>
    public const int FACE_NUMBER = 105;
    /// <summary>
    /// A phrase's index is sent as talkId and also selects its voice clip, so reordering entries
    /// changes both the text other players see and the sound played.
    /// </summary>
    public static string[] CommonLanguages = new string []
    {
        "大家好，很高兴见到各位！",
        "和你合作真是太愉快了",
        "你的牌打得也太好了",
        "快点吧，我等的花儿都要谢了",
        "我们多来几局呗",
        "技术不错，下局继续来",
        "不要走，决战到天亮",
        "各位，真不好意思，我要离开一会~",
        "怎么又断线了，网络怎么这么差",
        "你是MM还是GG？",
        "我们交个朋友吧，能告诉我你的联系方式么？",
        "再见了，我会想念大家的",
        "兄弟，和他们拼了！",
        "你敢出，我就敢跟，这年头谁怕谁啊",
        "俺不但有飞机，还是拖拉的",
        "君子报仇下局不晚，这局暂且放过你",
        "我离开江湖好多年，但江湖上，还流传着哥的传说",
        "告诉你个秘密，这局赢定了",
        "我要飞的更高，飞的更高，好牌来我怀抱",
        "我一路向A，离开有你的季节",
        "作为失败的典型，你实在是太成功了",
        "你们城里人真会玩",
        "你说的道理我都懂，但是你为什么这么坑",
        "牌局如人生！并不是要抓到一手好牌，而是要打好一手烂牌",
        "风水轮流转，庄家轮流坐",
        "不好意思，出错牌了",
        "朋友，我尽力了"
    };
}
	
public class Chat : MonoBehaviour {

    public GameObject chatPrefab;
    public GameObject chatFriendPrefab;
    public GameObject commonLanguagePrefab;
    public GameObject expressionPrefab;
 	
	private GameObject m_sendButton;
	private GameObject m_inputContent;
    private UIInput m_inputLable;
    private Transform chatSection;
    /// <summary>
    /// Times of the last sent phrase or face and of the last voice clip. These are compared with
    /// the two intervals below to throttle sending to once per 5 seconds and voice to once per 2
    /// seconds.
    /// </summary>
    DateTime lastChatMessage = DateTime.MinValue;
    DateTime lastVoice = DateTime.MinValue;
    readonly TimeSpan MESSAGE_INVERVAL = new TimeSpan(0, 0, 5);
    readonly TimeSpan VOICE_INVERVAL = new TimeSpan(0, 0, 2);

	public void Awake()
    {
        // Subscribes to incoming chat notifications. OnDestroy removes the handler by message
        // type.
        TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UOnChat>(TSDKMessage.TSDKToUnity.OnNotifyChat, false, OnChatMessage);
	}

    /// <summary>
    /// Unity calls OnDestroy when the component is destroyed, so the handler is unregistered then.
    /// </summary>
    public void OnDestroy()
    {
        if (TSDKWrapper.Instance != null)
        {
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyChat);
        }
    }

    void ButtonClick(GameObject button)
    {
        if (button == m_sendButton)
        {
            AsyncSendChat(m_inputLable.value);
        }
    }

    void SendChat()
    {
        AsyncSendChat(m_inputLable.value);
		Close();
    }

    void AsyncSendChat(string content)
    {
        // The appended terminator is counted in the byte length. An empty input therefore encodes
        // to exactly 1 byte, which is the "empty" case tested below, and the 91-byte limit
        // includes it.
        content += '\0';
        byte[] contextData = Encoding.UTF8.GetBytes(content.ToCharArray());
        if (contextData.Length > 91) {
            Prompt.Show("已超最大可输入字数!", Prompt.PromptPosition.CENTER);
            return;
        }
        if (contextData.Length <= 1) {
            Prompt.Show("输入内容不能为空 !", Prompt.PromptPosition.CENTER);
            return;
        }
        PlaySceneData vdata = GetComponent<PlaySceneData>();
        PlayerDataVO vo = PlayerDataMgr.Instance.PlayerMe;
        // Text messages use type 1 with talkId 0. The text bytes sit in a 256-byte buffer after an
        // 11-byte prefix, and talktextLen counts that prefix. For example, "hi" becomes 3 bytes
        // with the terminator, is copied to offsets 11 to 13, and talktextLen is 14.
        TSDKMessage.U2TMsgChat message = new TSDKMessage.U2TMsgChat
        {
            cmdId = (int)TSDKMessage.UnityToTSDK.ReqChat,
            playerId = (short)vo.playerId,
            tableId = (short)vo.tableId,
            type = 1,
            talkId = 0,
            talktextLen = (short)(contextData.Length + 11),
            TalkText = new byte[256]
        };

        byte[] data = Encoding.UTF8.GetBytes(content.ToCharArray());
        Buffer.BlockCopy(data, 0, message.TalkText, 11, data.Length);

        // 构造 t2u 的包
        TSDKMessage.T2UOnChat t2uMessage = new TSDKMessage.T2UOnChat
        {
            talktextLen = message.talktextLen,
            TalkText = new byte[256]
        };
        Buffer.BlockCopy(data, 0, t2uMessage.TalkText, 11, data.Length);

        t2uMessage.tableId = message.tableId;
        t2uMessage.playerId = message.playerId;

        //发送
        if (vdata.isFriendRoom)
        {
            if (!vdata.isUserExit[1])
            {
                TSDKWrapper.Instance.OnTSDKMessage(message);
            }
            else
            {
                HandleChatMessage(1, true, ChatType.TEXT, 0, t2uMessage);
            }
        }
        else if (!vdata.OnTable)
        {
            HandleChatMessage(1, true, ChatType.TEXT, 0, t2uMessage);
        }
        else
        {
            TSDKWrapper.Instance.OnTSDKMessage(message);
        }

        m_inputLable.value = string.Empty;
		Close();
    }

    /// <summary>
    /// Replaces each of the five characters with its decimal character reference; for example,
    /// '&amp;' becomes "&amp;#38;" and '&lt;' becomes "&amp;#60;". '&amp;' is processed first, so
    /// its replacement is not applied to the references added for the other characters.
    /// </summary>
    string htmlspecialchars(string str)
    {
        char[] codes = new char[] { '&', '"', '\'', '<', '>' };
        for (int i = 0; i < codes.Length; ++i)
        {
            str = str.Replace(codes[i].ToString(), "&#" + Convert.ToInt32(codes[i]).ToString() + ";");
        }
        return str;
    }

    /// <summary>
    /// Replaces each reserved character with '%' and two lowercase hex digits of its code; for
    /// example, '/' (47) becomes "%2f".
    /// </summary>
    string urlencode(string str)
    {
        char[] codes = new char[] { '$', '&', '+', ',', '/', ':', ';', '=', '?', '@' };
        for (int i = 0; i < codes.Length; ++i)
        {
            str = str.Replace(codes[i].ToString(), "%" + Convert.ToByte(codes[i]).ToString("x2"));
        }
        return str;
    }



    /// <summary>
    /// Toggles the panel: it builds a new panel when none exists and closes the open one otherwise.
    /// Friend rooms use a different prefab, and only they keep the send button and text input
    /// visible.
    /// </summary>
    public void SwitchChatSection()
    {
        if (chatSection == null)
        {
            // 构建公共部分
            PlaySceneData vData = GetComponent<PlaySceneData>();
            if (!vData.isFriendRoom)
            {
                chatSection = NGUITools.AddChild(gameObject, chatPrefab).transform;
            }
            else
            {
                chatSection = NGUITools.AddChild(gameObject, chatFriendPrefab).transform;
            }
            // Clicking the mask around the panel closes it.
            chatSection.Find("Mask").GetComponent<UIButton>().onClick.Add(new EventDelegate(Close));
			
			m_sendButton = chatSection.Find("Background/SendChat").gameObject;
			if (m_sendButton) {
				UIEventListener.Get(m_sendButton).onClick = ButtonClick;
			}
			
			m_inputContent = chatSection.Find("Background/ChatInputBox").gameObject;
			if(m_inputContent){
				m_inputLable = m_inputContent.GetComponent<UIInput>();
			}
			
			if(!vData.isFriendRoom){
				m_sendButton.SetActive(false);
				m_inputContent.SetActive(false);
			}
            // 创建常用聊天按钮
            var UIWordContent = chatSection.Find("Background/Word Content");
            for (int i = 0; i != ChatConfig.CommonLanguages.Length; ++i)
            {
                int cid = i;
                var wordItem = NGUITools.AddChild(UIWordContent.gameObject, commonLanguagePrefab).transform;
                wordItem.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => { SendChatMessage(ChatType.COMMONLANGUAGE, cid); }));
                wordItem.Find("Word").GetComponent<UILabel>().text = ChatConfig.CommonLanguages[cid];
                // 最后一个隐藏分割线
                if (cid == ChatConfig.CommonLanguages.Length - 1)
                    wordItem.Find("Line").gameObject.SetActive(false);
            }

            // 创建表情按钮
            var UIExContent = chatSection.Find("Background/Expression Content");
            Transform tex = null;
            for (int i = 0; i < ChatConfig.FACE_NUMBER; ++i)
            {
                int cid = i;
                // Each expression prefab holds five slots, so a new prefab starts at every
                // multiple of 5. For example, face 7 fills slot "Expression 2" of the second
                // prefab, and 105 faces fill 21 prefabs.
                int row = cid % 5;
                if (row == 0)
                {
                    tex = NGUITools.AddChild(UIExContent.gameObject, expressionPrefab).transform;
                }
                var exItem = tex.Find("Expression " + row);
                exItem.gameObject.SetActive(true);
                exItem.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => { SendChatMessage(ChatType.EXPRESSION, cid); }));
                exItem.Find("Expression").GetComponent<UISprite>().spriteName = "chat_face_" + cid;
            }

            // 常用聊天和表情的切换按钮事件
            UIToggle wordTabTog = chatSection.FindChild("Background/Word Tab").GetComponent<UIToggle>();
            UISprite wordTabSp = wordTabTog.GetComponent<UISprite>();
            UISprite exTabSp = chatSection.FindChild("Background/Expression Tab").GetComponent<UISprite>();
            // Swaps the selected and unselected sprites of the two tabs whenever the phrase tab's
            // toggle changes.
            EventDelegate.Add(wordTabTog.onChange, () =>
            {
                if (wordTabTog.value)
                {
                    wordTabSp.spriteName = "chat_word_selected";
                    exTabSp.spriteName = "chat_expression";
                }
                else
                {
                    wordTabSp.spriteName = "chat_word";
                    exTabSp.spriteName = "chat_expression_selected";
                }
            });
        }
        else
        {
            Close();
        }
    }

    public void Close()
    {
        if (chatSection != null)
        {
            Destroy(chatSection.gameObject);
            chatSection = null;
        }
    }

    public void SendChatMessage(ChatType type, int talkId) {
        // The panel closes before the throttle check, so a click within 5 seconds of the last send
        // still closes it but sends nothing.
        Close();
        DateTime now = DateTime.Now;
        if (now - lastChatMessage < MESSAGE_INVERVAL) {
            return;
        }
        lastChatMessage = now;

        // 构造 t2u 的包
        TSDKMessage.T2UOnChat t2uMessage = new TSDKMessage.T2UOnChat();

        PlaySceneData vdata = GetComponent<PlaySceneData>();
        PlayerDataVO vo = PlayerDataMgr.Instance.PlayerMe;
        // Phrases and faces send only their type and index with no text, so receivers rebuild the
        // content from ChatConfig.
        TSDKMessage.U2TMsgChat message = new TSDKMessage.U2TMsgChat
        {
            cmdId = (int)TSDKMessage.UnityToTSDK.ReqChat,
            playerId = (short)vo.playerId,
            tableId = (short)vo.tableId,
            type = (short)type,
            talkId = (short)talkId,
            talktextLen = 0
        };
        //发送
        if (vdata.isFriendRoom)
        {
            if (!vdata.isUserExit[1])
            {
                TSDKWrapper.Instance.OnTSDKMessage(message);
            }
            else
            {
                HandleChatMessage(1, true, type, talkId, t2uMessage);
            }
        }
        else if (!vdata.OnTable)
        {
            HandleChatMessage(1, true, type, talkId, t2uMessage);
        }
        else
        {
            TSDKWrapper.Instance.OnTSDKMessage(message);
        }
    }

    public void OnChatMessage(int x, TSDKMessage.T2UOnChat message) {
        // Messages from a playerId not in the player list are ignored. Known senders are shown at
        // their local seat.
        var player = PlayerDataMgr.Instance.M_PlayerData.FirstOrDefault(z => z.playerId == message.playerId);
        if (player != null) {
            HandleChatMessage(player.localSeatId, false, (ChatType)message.type, message.talkId, message);
        }
    }

    public void HandleChatMessage(int localSeatId, bool isLocalMessage, ChatType type, int talkId, TSDKMessage.T2UOnChat message) {
        // 显示气泡
        ShowBubble(localSeatId, type, talkId, message);
        // 常用聊天有音效
        if (type == ChatType.COMMONLANGUAGE) {
            PlayVoice(localSeatId, talkId, isLocalMessage);
        }
    }

    void ShowBubble(int localSeatId, ChatType type, int talkId, TSDKMessage.T2UOnChat message) {
        // 判断编号有效性
        if (talkId >= ChatConfig.FACE_NUMBER ||
            (type == ChatType.COMMONLANGUAGE && talkId >= ChatConfig.CommonLanguages.Length))
            return;

        // 构建公共部分
        string dirName = (localSeatId == 1 || localSeatId == 2) ? "Left" : "Right";
        var chatBubble = Resources.Load<GameObject>("Prefabs/Game/Bubble " + dirName);
        var bubbleSection = NGUITools.AddChild(gameObject, chatBubble).transform;
        UIWidget bubble = bubbleSection.transform.Find("Bubble").GetComponent<UIWidget>();
        UIRect.AnchorPoint anchorLeft = new UIRect.AnchorPoint(), anchorRight = new UIRect.AnchorPoint(),
            anchorBottom = new UIRect.AnchorPoint(), anchorTop = new UIRect.AnchorPoint();
        anchorLeft.target = anchorRight.target = anchorBottom.target = anchorTop.target = transform;
        // Each seat places its bubble with anchors relative to this object's edges plus pixel
        // offsets. For example, seat 0 spans from 164 to 48 pixels inside the right edge, and from
        // 161 to 229 above the vertical middle. A seat outside 0 to 3 keeps default anchor points.
        switch (localSeatId)
        {
            case 0:
                anchorLeft.relative = 1; anchorLeft.absolute = -164;
                anchorRight.relative = 1; anchorRight.absolute = -48;
                anchorBottom.relative = 0.5f; anchorBottom.absolute = 161;
                anchorTop.relative = 0.5f; anchorTop.absolute = 229;
                break;
            case 1:
                anchorLeft.relative = 0; anchorLeft.absolute = 41;
                anchorRight.relative = 0; anchorRight.absolute = 157;
                anchorBottom.relative = 0; anchorBottom.absolute = 100;
                anchorTop.relative = 0; anchorTop.absolute = 168;
                break;
            case 2:
                anchorLeft.relative = 0; anchorLeft.absolute = 41;
                anchorRight.relative = 0; anchorRight.absolute = 157;
                anchorBottom.relative = 0.5f; anchorBottom.absolute = 161;
                anchorTop.relative = 0.5f; anchorTop.absolute = 229;
                break;
            case 3:
                anchorLeft.relative = 0.5f; anchorLeft.absolute = 5;
                anchorRight.relative = 0.5f; anchorRight.absolute = 121;
                anchorBottom.relative = 1; anchorBottom.absolute = -106;
                anchorTop.relative = 1; anchorTop.absolute = -38;
                break;
        }

        if (type == ChatType.EXPRESSION)
        {
            // 显示表情
            UISprite sprite = bubbleSection.Find("Bubble/Expression").GetComponent<UISprite>();
            sprite.enabled = true;
            sprite.spriteName = "chat_face_" + talkId;
            // 表情没有语音
            GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Chat);
        }
        else
        {
            // 显示文字
            UILabel label = bubbleSection.Find("Bubble/Word").GetComponent<UILabel>();
            label.enabled = true;
            if (type == ChatType.TEXT)
            {
                // The text starts after the 11-byte prefix written by AsyncSendChat. A length
                // below 11 or beyond the buffer shows "error" instead of reading out of range.
                if (message.talktextLen >= 11 && message.TalkText != null && message.talktextLen <= message.TalkText.Length)
                {
                    byte[] data = new byte[message.talktextLen - 11];
                    Buffer.BlockCopy(message.TalkText, 11, data, 0, message.talktextLen - 11);
                    string str = Encoding.UTF8.GetString(data);
                    label.text = str;
                }
                else
                {
                    label.text = "error";
                }
            }
            else if (type == ChatType.COMMONLANGUAGE)
            {
                label.text = ChatConfig.CommonLanguages[talkId];
            }
            // 重设锚点
            if (localSeatId == 1 || localSeatId == 2)
            {
                anchorRight.absolute += label.width - 80;
            }
            else
            {
                anchorLeft.absolute -= label.width - 80;
            }
        }
        
        bubble.leftAnchor = anchorLeft;
        bubble.rightAnchor = anchorRight;
        bubble.bottomAnchor = anchorBottom;
        bubble.topAnchor = anchorTop;
    }

    // 播放常用聊天语音
    void PlayVoice(int localSeatId, int talkId, bool isLocalVoice) {
        // 只有常用聊天才有语音
        if (talkId >= ChatConfig.CommonLanguages.Length)
            return;

        DateTime now = DateTime.Now;
        if (now - lastVoice < VOICE_INVERVAL)
            return;
        lastVoice = now;

        TSoundKindType soundKind = TSoundKindType.kSoundKind_Game;
        // The local player's voice follows the stored gender value, where 70 selects the female
        // set. Remote players' voice sets come from MainGameViewController by seat.
        if (isLocalVoice)
        {
            soundKind = LocalStorage.Gender == 70 ? TSoundKindType.kSoundKind_Female : TSoundKindType.kSoundKind_Male;
        }
        else
        {
            soundKind = GetComponent<MainGameViewController>().GetFilePathByGender(localSeatId);
        }
        // 前缀48为常用聊天语音的音效编号
        GameTools.PlaySound(soundKind, (TSoundType)(48 + talkId));
    }
}
