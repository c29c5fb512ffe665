/*
 * Builds the settings panel. Awake shows the player's nickname and uin, wires the buttons for
 * help, forum, feedback, about and the tutorial, and picks the account icon by login platform. It
 * also binds the music, sound and friend-request toggles. Music and sound store 0 or 1 in
 * PlayerPrefs, defaulting to 1, and SyncAudioSetting mutes or unmutes audio layers from those
 * values. ShowSetting spawns the panel and can slide it in; Close slides it out, clears the open
 * flag and destroys it.
 */
using UnityEngine;
using System;
using Apollo;

public class Setting : MonoBehaviour
{
    public enum E_Switch
    {
        Off,
        On
    }

    public UILabel nickname;
    public UILabel uin;

    public UIButton bangzhu;
    public UIButton luntan;
    public UIButton fankui;
    public UIButton guanyu;
    public UIButton zhanghao;

    public UIButton yinyueswitch;
    public UIButton yinxiaoswitch;

    public GameObject FriendReceiveRequestSwitchContainer;
    public UIButton FriendReceiveRequestSwitch;

    public UIGrid SwitchesGrid;

    public UIButton tutorial;

    /// <summary>
    /// SyncCardMarginSetting sets this from the mCardMargin preference.
    /// </summary>
    public static bool isCardMarginOpen
    {
        get;
        set;
    }

    void Awake()
    {
        this.nickname.text = LocalStorage.NickString;
        this.uin.text = LocalStorage.Uin.ToString();

        bangzhu.onClick.Add(new EventDelegate(() =>
        {
            Logger.Log("showbangzhu");
            GameObject helpObj = Help.ShowHelp();
            // If the help panel has a destroy-event component, closing help reopens settings
            // without the slide-in; otherwise nothing recreates this panel.
            WithEvents.Destroy helpDestroyEvents = helpObj.GetComponent<WithEvents.Destroy>();
            if (helpDestroyEvents != null)
            {
                helpDestroyEvents.Event += () =>
                {
                    Setting.ShowSetting(false);
                };
            }
            Destroy(this.gameObject);
        }));

        luntan.onClick.Add(new EventDelegate(() =>
        {
            Logger.Log("showluntan");
            Forum.Show();
        }));

        fankui.onClick.Add(new EventDelegate(() =>
        {
            Logger.Log("showfankui");
            Feedback.ShowFeedback();
            // Feedback and About reopen settings themselves when closed, so this panel is
            // destroyed rather than hidden.
            Destroy(this.gameObject);
        }));

        guanyu.onClick.Add(new EventDelegate(() =>
        {
            Logger.Log("showguanyu");
            About.ShowAbout();
            Destroy(this.gameObject);
        }));

        tutorial.onClick.Add(new EventDelegate(() =>
        {
            Logger.Log("LoadLevel Tutorial");
            DestroyImmediate(this.gameObject);
            Application.LoadLevel("Tutorial");
        }));

        // 根据登录平台显示账号切换
        ApolloAccountInfo accountInfo = new ApolloAccountInfo();
        // The account record is read into a fresh ApolloAccountInfo. The guest check runs second,
        // so a guest login overrides the WeChat icon.
        IApollo.Instance.GetAccountService().GetRecord(ref accountInfo);
        if (accountInfo.Platform == ApolloPlatform.Wechat)
        {
            zhanghao.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_weixinzhanghao_01";
        }
        if (LoginManager.IsGuest)
        {
            zhanghao.GetComponent<UISprite>().spriteName = "youkedenglu";
        }


        // 音乐开关
        if (PlayerPrefs.GetInt("mMusicVolume",1) == 1)
        {
            // Only the on sprite is set here; a stored 0 leaves the sprite the prefab already
            // shows.
            yinyueswitch.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_on_01";
        }
        yinyueswitch.onClick.Add(new EventDelegate(() =>
        {
            // The click flips the stored value and sets both spriteName and the button's
            // normalSprite, so the button's normal state shows the new image. Example: with no key
            // saved, the read gives 1, so the first click writes 0 and shows off.
            if (PlayerPrefs.GetInt("mMusicVolume", 1) == 1)
            {
                PlayerPrefs.SetInt("mMusicVolume", 0);
                yinyueswitch.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_off_01";
                yinyueswitch.normalSprite = "UI_Screen06_shezhi_off_01";
                Logger.Log("yinyueswitch off");
            }
            else
            {
                PlayerPrefs.SetInt("mMusicVolume", 1);
                yinyueswitch.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_on_01";
                yinyueswitch.normalSprite = "UI_Screen06_shezhi_on_01";
                Logger.Log("yinyueswitch on");
            }
            // Applies the new preference to the audio layers at once.
            SyncAudioSetting();                            
        }));

        // 音效开关
        if (PlayerPrefs.GetInt("mSoundVolume",1) == 1 )
        {
            yinxiaoswitch.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_on_01";
        }
        yinxiaoswitch.onClick.Add(new EventDelegate(() =>
        {
            if (PlayerPrefs.GetInt("mSoundVolume", 1) == 1)
            {
                PlayerPrefs.SetInt("mSoundVolume", 0);
                yinxiaoswitch.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_off_01";
                yinxiaoswitch.normalSprite = "UI_Screen06_shezhi_off_01";
                Logger.Log("yinxiaoswitch off");
            }
            else
            {
                PlayerPrefs.SetInt("mSoundVolume", 1);
                yinxiaoswitch.GetComponent<UISprite>().spriteName = "UI_Screen06_shezhi_on_01";
                yinxiaoswitch.normalSprite = "UI_Screen06_shezhi_on_01";
                Logger.Log("yinxiaoswitch on");
            }
            SyncAudioSetting();
        }));

        // Friend Manager Singleton
        if (FriendManager.Instance != null)
        {
            if (!LoginManager.IsGuest)
            {
                // 接受好友请求
                ToggleFriendReceiveRequestSwitch();
                // Each local value change re-enables and redraws the switch; OnDestroy removes
                // this handler.
                FriendManager.Instance.EnableRequest.OnLocalValueChange += ToggleFriendReceiveRequestSwitch;
                FriendReceiveRequestSwitch.onClick.Add(new EventDelegate(() =>
                {
                    // The switch stays disabled after a click until OnLocalValueChange fires and
                    // ToggleFriendReceiveRequestSwitch re-enables it.
                    FriendReceiveRequestSwitch.GetComponent<UIButton>().isEnabled = false;
                    FriendManager.Instance.EnableRequest.SetServerValue(!FriendManager.Instance.EnableRequest.Value);
                }));
            }
            else
            {
                // Guests get no friend switch: its container is removed, and the remaining rows
                // are spaced 1.5 times taller (for example, a cell height of 80 becomes 120).
                DestroyImmediate(this.FriendReceiveRequestSwitchContainer);
                this.SwitchesGrid.cellHeight = this.SwitchesGrid.cellHeight * 1.5f;
                this.SwitchesGrid.repositionNow = true;
            }
        }
    }

    private void ToggleFriendReceiveRequestSwitch()
    {
        FriendReceiveRequestSwitch.GetComponent<UIButton>().isEnabled = true;
        string spriteName = FriendManager.Instance.EnableRequest.Value ? "UI_Screen06_shezhi_on_01" : "UI_Screen06_shezhi_off_01";
        FriendReceiveRequestSwitch.GetComponent<UISprite>().spriteName = spriteName;
        FriendReceiveRequestSwitch.GetComponent<UIButton>().normalSprite = spriteName;
    }
    
    /// <summary>
    /// 同步音量设置
    /// </summary>
    public static void SyncAudioSetting()
    {
        // 同步背景音乐音量
        if (PlayerPrefs.GetInt("mMusicVolume", 1) == 1)
        {
            // A value of 1, or no saved value, unmutes the layer and 0 mutes it. The sound
            // preference drives both the Oneshot and Foreground layers.
            AudioController.Instance.selectLayerUnmute(AudioLayers.Background);
        }
        else
        {
            AudioController.Instance.muteLayer(AudioLayers.Background);
        }
        // 同步音效音量
        if (PlayerPrefs.GetInt("mSoundVolume", 1) == 1)
        {
            AudioController.Instance.selectLayerUnmute(AudioLayers.Oneshot);
            AudioController.Instance.selectLayerUnmute(AudioLayers.Foreground);
        }
        else
        {
            AudioController.Instance.muteLayer(AudioLayers.Foreground);
            AudioController.Instance.muteLayer(AudioLayers.Oneshot);
        }
    }

    /// <summary>
    /// 同步卡牌同屏显示状态
    /// </summary>
    public static void SyncCardMarginSetting()
    {
        // A missing mCardMargin key counts as open.
        if (PlayerPrefs.GetInt("mCardMargin", 1) == 1)
        {
            isCardMarginOpen = true;
        }
        else
        {
            isCardMarginOpen = false;
        }
    }

    void OnDisable()
    {

    }

    void OnEnable()
    {

    }

    void OnDestroy()
    {
        if (FriendManager.Instance != null)
        {
            // Unhooks the handler so a later value change does not touch this destroyed panel's
            // switch.
            FriendManager.Instance.EnableRequest.OnLocalValueChange -= ToggleFriendReceiveRequestSwitch;
        }
    }

    public static void ShowSetting(bool Action)
    {
        // Marks settings as open; Close clears the flag only after its slide-out finishes.
        Singleton<UIEventManager>.Instance.isOpenSetting = true;
        UIRoot root = GameObject.FindObjectOfType<UIRoot>();
        GameObject prefab = (GameObject)Resources.Load("Prefabs/SetingPanel");
        GameObject Setting = NGUITools.AddChild(root.transform.gameObject, prefab);
        TweenPosition TP = Setting.GetComponent<TweenPosition>();
        if (Action)
        {
            // With Action set, the panel tweens from y 1400 to 0 and the finish callback pins it
            // at the origin. Without it, from and to are both 0, so the panel appears in place.
            TP.from.y = 1400;
            TP.to.y = 0;
            EventDelegate.Callback back = () =>
            {
                Setting.transform.localPosition = new Vector3(0, 0, 0);
            };
            EventDelegate.Add(TP.onFinished, back);
        }
        else
        {
            TP.from.y = 0;
            TP.to.y = 0;
        }
        TP.ResetToBeginning();
        TP.PlayForward();

    }
    public void Close()
    {
        //Show animation
        Mask mask = this.gameObject.GetComponentInChildren<Mask>();
        if (mask)
        {
            // If the Mask child has an Animator, enabling it starts the mask animation alongside
            // the slide-out.
            Animator ani = mask.gameObject.GetComponent<Animator>();
            if (ani)
            {
                ani.enabled = true;
            }
        }
        TweenPosition TP = this.gameObject.GetComponent<TweenPosition>();
        TP.from.y = 0;
        // Slides the panel from y 0 up to 1400; the flag is cleared and the panel destroyed only
        // when the tween finishes.
        TP.to.y = 1400;
        TP.ResetToBeginning();
        EventDelegate.Callback back = () =>
        {
            Singleton<UIEventManager>.Instance.isOpenSetting = false;
            Destroy(this.gameObject);
        };
        EventDelegate.Add(TP.onFinished, back);
        TP.PlayForward();
    }

    public void Logout()
    {
        Alert.ShowAlert("确定要注销吗？", () =>
        {
            // Only confirming logs out; the cancel callback does nothing.
            TSDKWrapper.Instance.Logout(true);
        }, () =>
        {

        }, AlertType.NORMAL);
    }

    public void ShowYinSiZhengCe()
    {
        Logger.Log("ShowYinSiZhengCe");
        IApolloCommonService apolloCommonService = IApollo.Instance.GetService((int)ApolloServices.CommonService) as IApolloCommonService;
        apolloCommonService.OpenUrl("http://www.portal.example/privacy.htm");
    }

    public void ShowFuWuTiaoKuan()
    {
        Logger.Log("ShowFuWuTiaoKuan");
        IApolloCommonService apolloCommonService = IApollo.Instance.GetService((int)ApolloServices.CommonService) as IApolloCommonService;
        apolloCommonService.OpenUrl("http://game.portal.example/contract.shtml");
    }

    public void ShowFuWuXieYi()
    {
        Logger.Log("ShowFuWuTiaoKuan");
        IApolloCommonService apolloCommonService = IApollo.Instance.GetService((int)ApolloServices.CommonService) as IApolloCommonService;
        apolloCommonService.OpenUrl("http://game.portal.example/contract.shtml");
    }
}
