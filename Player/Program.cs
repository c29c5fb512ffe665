// The start program: options, the scene table and the prefab table. The player loop and the typed
// commands live in the engine stand-in (UnityEngine.Host).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
    // Command-line options: name -> what it sets. Each takes one value.
    static readonly Dictionary<string, Action<string>> options = new Dictionary<string, Action<string>>
    {
        { "--platform", v => Host.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), v, true) },
        { "--data", v => Host.DataPath = Path.GetFullPath(v) },
        { "--account", Apollo.StandIn.SetAccount },      // OPENID[:PLATFORM[:PF[:PFKEY[:ACCESSTOKEN[:PAYTOKEN]]]]], or none
        { "--installed", Apollo.StandIn.SetInstalled },  // qq,wechat | qq | wechat | none
        { "--notices", v => Apollo.StandIn.NoticesFile = Path.GetFullPath(v) },
        { "--wakeup", Apollo.StandIn.SetWakeup },        // OPENID[:PLATFORM[:MESSAGEEXT[:KEY=VALUE,...]]]
        { "--login-result", v => Apollo.StandIn.LoginResult = (Apollo.ApolloResult)Enum.Parse(typeof(Apollo.ApolloResult), v, true) }, // what a platform login answers (an ApolloResult name)
        { "--reachability", v => Host.Reachability = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), v, true) }, // Application.internetReachability
        { "--rules", v => RulesFile = Path.GetFullPath(v) }, // the server stand-in's rules (default Player/rules/default.json)
    };

    public static string RulesFile;

    public static int Main(string[] args)
    {
        Host.Reset();
        Host.Platform = RuntimePlatform.Android;
        Host.DataPath = Path.Combine(Path.GetTempPath(), "ValviDor");
        Apollo.StandIn.Reset();
        for (int i = 0; i < args.Length; i++)
        {
            if (!options.TryGetValue(args[i], out Action<string> set) || i + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: Player [" + string.Join(" VALUE] [", options.Keys) + " VALUE]");
                return 2;
            }
            set(args[++i]);
        }
        Register();
        Host.Start("Splash");
        Host.Run(Console.In);
        return 0;
    }

    /// <summary>The scene table (index = registration order) and the prefab table.</summary>
    public static void Register()
    {
        Host.StreamingAssets = FindStreamingAssets();
        Host.AddScene("Splash", Splash);
        Host.AddScene("XuanChang", XuanChang);
        Host.AddScene("Login", Login);
        Host.AddScene("NewMainGame", NewMainGame);
        Host.AddScene("Loading", Loading);
        Host.AddScene("Tutorial", Tutorial);
        RegisterPrefabs();
        TSDKNative.Native.Install(RulesFile);
    }

    // The first scene, loaded once: also the object the native side reports update checks and
    // downloads to (it keeps itself across scenes).
    static void Splash()
    {
        Host.Root("Splash", typeof(global::Splash), typeof(VelmeDor.U3DAutomation.U3DAutomationBehaviour));
        Host.Root("UpdateProgressCallback", typeof(UpdateProgressCallback));
    }

    // The lobby: the NGUI root holds the lobby's manager; the code opens its panels under the root
    // by name and tests those names, so the root creates nothing it doesn't list. The bottom bar's
    // buttons carry their own scripts; the mode buttons call the manager the scene wires them to.
    static void XuanChang()
    {
        GameObject root = UIRoot();
        Host.Strict(root, "Camera", "Entries");
        Host.Child(root, "BackButton", typeof(UIBackButton));
        GameObject bottomBar = Host.Child(root, "bottomBar");
        Host.Child(bottomBar, "Mission", typeof(MissionInGame));
        Host.Child(bottomBar, "Mail", typeof(Mail2.MailPanelLaunchButtonRedDot));
        Host.Child(bottomBar, "MyBag", typeof(MyBag.MyBagRefresh));
        Host.Child(bottomBar, "BuluoContainer", typeof(Buluo));
        Host.Child(bottomBar, "ServiceContainer", typeof(Service));
        bottomBar.AddComponent<Lobby.BottomNavigationBar>();
        Host.Child(Host.Child(root, "partitionContent"), "MatchButton", typeof(TipOfMatchModeButton));
        Host.Child(Host.Child(Host.Child(root, "topBar"), "BrokeShopButton"), "BrokeShopAccess", typeof(BrokeShopAccess));
        Host.Child(root, "ActivityCenter", typeof(ActivityCenter));
        Host.Child(root, "Activities", typeof(ActivitiesUI));
        UIEventManager lobby = root.AddComponent<UIEventManager>();
        // The ranking panel is made by the lobby from its prefab: the scene leaves the reference empty.
        UnityEngine.Object.DestroyImmediate(lobby.rankingNormal);
        lobby.rankingNormal = null;
        root.AddComponent<AddQQorWXFriend>();
        Popups(root.AddComponent<Lobby.PopupsController>(), typeof(Update.PopupController), typeof(Lobby.NoticeBoard.PopupController),
            typeof(Lobby.Tutorial.EntryPopupController), typeof(Lobby.Tutorial.CompletePopupController), typeof(Lobby.DailyBonus.PopupController),
            typeof(ReturnBonus.Lifetime));
        // Made plain, so that its manager reference is the scene's and not a filled-in placeholder.
        GameObject modes = new GameObject("ModeSelectButtons");
        modes.transform.parent = root.transform;
        modes.AddComponent<ModeSelectButtons>().LobbyManager = lobby;
        Host.Root("InviteFriendManager", typeof(InviteFriendManager));
        Host.Root("OlympicReminder", typeof(Lobby.Match.OlympicReminder));
    }

    // The popups the lobby shows in turn on entry (the controller's inspector list): each prefab
    // carries its script and the destroy event that moves the chain on.
    static void Popups(Lobby.PopupsController controller, params Type[] scripts)
    {
        List<GameObject> prefabs = new List<GameObject>();
        foreach (Type t in scripts)
        {
            Host.AddPrefab("Prefabs/Popup/" + t.FullName, t, typeof(WithEvents.Destroy));
            prefabs.Add(Resources.Load<GameObject>("Prefabs/Popup/" + t.FullName));
        }
        controller.PopupPrefabs = prefabs.ToArray();
    }

    // Sign-in: the login bars under "Panel", whose LoginManager does the signing in; the bars'
    // buttons call it as the scene binds them.
    static void Login()
    {
        GameObject root = UIRoot();
        LoginManager manager = Host.Child(root, "Panel", typeof(LoginManager)).GetComponent<LoginManager>();
        foreach (string bar in new[] { "LoginBariAndroid", "LoginBariOSHasWeChat", "LoginBariOSNoWeChat" })
        {
            GameObject buttons = Host.Child(manager.gameObject, bar);
            Bind(Host.Child(buttons, "QQButton", typeof(UIButton)), manager, "onQQButtonClick");
            Bind(Host.Child(buttons, "WeChatButton", typeof(UIButton)), manager, "onWeChatButtonClick");
        }
        // The PC bar: the id and password fields, each showing its text on its "Label", and the login button.
        GameObject pc = Host.Child(manager.gameObject, "CtLoginBar");
        foreach (string field in new[] { "InputField(id)", "InputField(password)" })
        {
            UIInput input = Host.Child(pc, field, typeof(UIInput)).GetComponent<UIInput>();
            Unfill(input, "label");
            input.label = Host.Child(input.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
        }
        Host.Child(pc, "LoginButton", typeof(UIButton)).GetComponent<UIButton>().onClick.Add(new EventDelegate(manager, "onPCLogin"));
        root.AddComponent<global::Login>();
    }

    // An inspector binding: a click on the button calls METHOD(button) on the script.
    static void Bind(GameObject button, MonoBehaviour script, string method)
    {
        EventDelegate call = new EventDelegate(script, method);
        call.parameters[0].obj = button;
        button.GetComponent<UIButton>().onClick.Add(call);
    }

    // The table: the view, its data and the overlays on the NGUI root (they fetch each other with
    // GetComponent); the friend-room and match overlays start disabled and their panels hidden,
    // PlaySceneData enables them by room type. The root holds the table's named parts and creates
    // nothing else, so the panels the code opens under it by name are found only once opened.
    static void NewMainGame()
    {
        GameObject root = UIRoot();
        Host.Strict(root, "Camera", "Background", "MainGameController", "XiaLaButton", "Time", "Timer", "DuiJuBox", "chaodi",
            "xiabian", "youbian", "shangbian", "zuobian", "Zhuang0", "Zhuang1", "Zhuang2", "Zhuang3", "bigShowSprite", "BeishuSprite",
            "FullScreenMasker", "PlayCardBtn", "KoudiBtn", "KanDiPaiButton", "ShangLunButton", "QuickGameButton", "Label(KOUDIPAITEXT)",
            "Label(TextTip)", "Sprite(Ticket)", "MissionIcon", "RemeberCardSprite", "SceneTip", "tuoguanPanel", "Friend Function", "competition");
        root.transform.Find("Friend Function").gameObject.SetActive(false);
        root.transform.Find("competition").gameObject.SetActive(false);
        CallButtons(root);
        GameObject menu = Host.Child(Host.Child(root.transform.Find("XiaLaButton").gameObject, "Panel"), "background1");
        foreach (string name in new[] { "exitBtn", "settingBtn", "changTableBtn", "tuoguanBtn" })
            Host.Child(menu, name, typeof(UIButton));
        // The hint button sits on the play button, so it is enabled (and builds its hints) with our turn.
        GameObject tip = Host.Child(root.transform.Find("PlayCardBtn").gameObject, "TipButton", typeof(UIButton), typeof(TipOutCardTest));
        tip.GetComponent<UIButton>().onClick.Add(new EventDelegate(tip.GetComponent<TipOutCardTest>(), "StartTip"));
        Host.Child(root, "OnlyChoiceUI", typeof(ValviDor.MainGame.OnlyChoiceUI));
        Host.Child(root, "Envelope", typeof(MainGame.Friend.NewMainGame.EnvelopeController));
        Host.Child(root, "NetworkTime", typeof(NetworkTime));
        Host.Child(root, "MissionButton", typeof(MissionInGame));
        root.AddComponent<FriendGameUI>().enabled = false;
        root.AddComponent<QGInviteFriends>(); // the friend room's invitation to a QQ / WeChat session
        root.AddComponent<CompetitionGameUI>().enabled = false;
        root.AddComponent<ValviDor.Model.CounterTimer>();
        root.AddComponent<ValviDor.Model.CardDataLogic>();
        root.AddComponent<ValviDor.Model.PlaySceneData>();
        root.AddComponent<GameRecord>();
        root.AddComponent<MainGameViewController>();
        root.AddComponent<Chat>();
        // Gifts fly between the seats' avatars, in local seat order: right, me, left, partner.
        GiftSystem gifts = root.AddComponent<GiftSystem>();
        gifts.playerFaces = Array.ConvertAll(new[] { "youbian", "xiabian", "zuobian", "shangbian" },
            seat => root.transform.Find(seat + "/Sprite"));
        // A charm change's tweens wait for its StartAnimation; the end of its fade closes it.
        CharmChangeAnimation charm = gifts.charmAnimationPrefab.GetComponent<CharmChangeAnimation>();
        TweenAlpha fade = charm.animation.GetComponent<TweenAlpha>();
        fade.enabled = charm.animation.GetComponent<TweenPosition>().enabled = false;
        fade.onFinished.Add(new EventDelegate(charm, "Close"));
    }

    static void Loading()
    {
        Host.Root("Loading", typeof(global::Loading));
    }

    // The practice game: the tutorial view and its scripted data, level table and clock on the NGUI
    // root. The tips start hidden; the view shows each one when the script reaches it.
    static void Tutorial()
    {
        GameObject root = UIRoot();
        GameObject tips = Host.Child(root, "zany");
        foreach (string name in new[] { "mask", "tipBox0", "tipBox20", "tipBox50", "tipBox60", "click5", "click30", "click90", "guideSprite70", "tipWireframe40" })
            Host.Child(tips, name).SetActive(false);
        GameObject firstTip = Host.Child(root, "Tip Box 01", typeof(UIButton));
        GameObject roundTip = Host.Child(root, "Tip Box 11", typeof(UIButton));
        Host.Child(root, "Tip Label 11").SetActive(false);
        CallButtons(root);
        root.AddComponent<ValviDor.Model.TutorialPlaySceneData>();
        root.AddComponent<ValviDor.Model.TutorialCardDataLogic>();
        root.AddComponent<ValviDor.Model.TutorialCounterTimer>();
        TutorialViewController view = root.AddComponent<TutorialViewController>();
        firstTip.GetComponent<UIButton>().onClick.Add(new EventDelegate(view, "OnTutorialTipBoxClicked0"));
        Bind(roundTip, view, "OnTutorialTipBoxClicked");
        firstTip.SetActive(false);
        roundTip.SetActive(false);
    }

    // The NGUI root every scene has ("UI Root", found by name and by type) with its panel and its camera.
    static GameObject UIRoot()
    {
        GameObject root = Host.Root("UI Root", typeof(global::UIRoot), typeof(UIPanel));
        Host.Child(root, "Camera", typeof(Camera), typeof(UICamera));
        return root;
    }

    // The trump-call bar's five buttons, in the order of PlaySceneData.GetCanCall: the four shapes, then the jokers.
    static void CallButtons(GameObject root)
    {
        GameObject bar = Host.Child(root, "QiangZhuGroup");
        foreach (string name in new[] { "heitao", "hongtao", "meihua", "fangkuai", "wang" })
            Host.Child(bar, name, typeof(UIButton));
    }

    // Prefabs whose own script does its work in Awake/Start without anyone fetching it: path -> component types.
    static void RegisterPrefabs()
    {
        Host.AddPrefab("Prefabs/Prefabs_effects/EnterRoomLoading", typeof(EnterRoomLoading));
        Host.AddPrefab("Prefabs/Game/UTips", typeof(UTips));
        Host.AddPrefab("Prefabs/Ranking Normal", typeof(Ranking));
        Host.AddPrefab("Prefabs/Ranking Guest", typeof(Ranking));
        // The rankings' and friends' rooms' lists are dragged on their scroll (`drag`), which shows
        // five rows of 106 (530 high) laid out down its grid.
        Host.AddPrefab("Prefabs/Ranking Scroll", typeof(UIDragScrollView));
        GameObject rankingScroll = Resources.Load<GameObject>("Prefabs/Ranking Scroll");
        rankingScroll.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, 300f, 530f);
        UIGrid rankingRows = rankingScroll.transform.Find("ViewUIGrid").gameObject.AddComponent<UIGrid>();
        rankingRows.arrangement = UIGrid.Arrangement.Vertical;
        rankingRows.cellHeight = 106f;
        Host.AddPrefab("Prefabs/Lobby/Match/MatchLobbyPanel", typeof(Lobby.Match.MatchLobbyPanel));
        Host.AddPrefab("Prefabs/Store", typeof(Store));
        Host.AddPrefab("Prefabs/FriendRequests", typeof(FriendRequestsUI));
        Host.AddPrefab("Prefabs/Game/brokeShop", typeof(BrokeShop));
        Host.AddPrefab("Prefabs/Game/InGameSettingPanel", typeof(InGameSetting));
        Host.AddPrefab("Prefabs/SetingPanel", typeof(Setting));
        Host.AddPrefab("Prefabs/guanyuPanel", typeof(About));
        Host.AddPrefab("Prefabs/bangzhuPanel", typeof(Help));
        Host.AddPrefab("Prefabs/fankuiPanel", typeof(Feedback), typeof(FeedbackQQqun));
        // The member privileges' boards: each text holds the percentage placeholder QQPrivilege fills in.
        Transform privileges = Resources.Load<GameObject>("Prefabs/MembersPrivilege").transform;
        foreach (string board in new[] { "SVIPBoard", "VIPBoard" })
            privileges.Find(board + "/PriviledgeContent").gameObject.AddComponent<UILabel>().text = "-%";
        Host.AddPrefab("Prefabs/Lobby/Mail/MailPanel", typeof(Mail2.MailPanel));
        Host.AddPrefab("Prefabs/Popup/LuckyWheel", typeof(LuckyWheel));
        // The return bonus's panel: each label's text is its format (the top one's {0} the nickname,
        // {1} the days away).
        Host.AddPrefab("Prefabs/Popup/ReturnBonus", typeof(ReturnBonus.Panel), typeof(WithEvents.Destroy));
        ReturnBonus.Panel.UIElements bonus = Resources.Load<GameObject>("Prefabs/Popup/ReturnBonus").GetComponent<ReturnBonus.Panel>().Elements;
        bonus.TopPrompt.text = "{0} {1}";
        foreach (UILabel label in new[] { bonus.LoginBonus, bonus.RequiredGamesPerDay, bonus.FirstDayBonus, bonus.SecondDayBonus, bonus.ThirdDayBonus })
            label.text = "{0}";
        Host.AddPrefab("Prefabs/TutorialAcceptAward", typeof(TutorialAcceptAward));
        Host.AddPrefab("Prefabs/Game/LianDaStore", typeof(LianDaStore));
        Host.AddPrefab("Prefabs/Game/Share Normal", typeof(NormalShare));
        Host.AddPrefab("Prefabs/Game/Share Special", typeof(SpecialShare));
        Host.AddPrefab("Prefabs/Match/MatchShare", typeof(MatchShare));
        Host.AddPrefab("Prefabs/Game/Bubble Left", typeof(ChatBubble));
        Host.AddPrefab("Prefabs/Game/Bubble Right", typeof(ChatBubble));
        // The result's score effects: a sprite and the amount's label.
        Host.AddPrefab("Prefabs/Prefabs_effects/AddMoney", typeof(UISprite), typeof(UILabel));
        Host.AddPrefab("Prefabs/Prefabs_effects/DeleteMoney", typeof(UISprite), typeof(UILabel));
        // The store's tabs in the order of StoreNew.GoodsType, each tab's change selecting it; the
        // goods grid sits in the store's scroll view.
        MonoBehaviour store = Tabs("Prefabs/StoreNew", typeof(StoreNew), "toggleList", "UISelectTab", "coinTab", "diamondTab", "toolsTab", "exchangeTab");
        if (store != null)
        {
            Transform view = store.transform.Find("Scroll View");
            view.gameObject.AddComponent<UIScrollView>();
            ((GameObject)store.GetType().GetField("goodsGrid").GetValue(store)).transform.parent = view;
            ((UIButton)store.GetType().GetField("myBagButton").GetValue(store)).onClick.Add(new EventDelegate(store, "ShowMyBag"));
        }
        // The bag's tools and tickets tabs.
        Tabs("Prefabs/MyBagPopup", typeof(MyBag.MyBagPopup), "TabsToggle", "TabsToggle_OnValueChanged", "ToolsTab", "TicketsTab");
        // The mission panel's cards lie in a grid inside its scroll view.
        Host.AddPrefab("Prefabs/MissionSystemGUI", typeof(MissionSystemGUI));
        Resources.Load<GameObject>("Prefabs/MissionSystemGUI").GetComponent<MissionSystemGUI>().MissionListScrollView.transform.Find("Grid").gameObject.AddComponent<UIGrid>();
        // A profile's gift grid lies in a scroll view; a gift item shows its discount on the label
        // inside its "pop" badge.
        Host.AddPrefab("Prefabs/PersonalInfoPanel", typeof(GSPersonalInfoPanelPlugin));
        GSPersonalInfoPanelPlugin profile = Resources.Load<GameObject>("Prefabs/PersonalInfoPanel").GetComponent<GSPersonalInfoPanelPlugin>();
        profile.transform.Find("Box/propbg/other").gameObject.AddComponent<UIScrollView>();
        GameObject gift = profile.giftItemPrefab;
        gift.AddComponent<GiftItemUI>().pop.transform.Find("Label").gameObject.AddComponent<UILabel>();
        // The match lobby's kind tabs sit in the panel and find its ticker themselves; the list the
        // panel makes finds the panel above it and lays its rows out in a grid.
        Lobby.Match.MatchLobbyPanel matchLobby = Resources.Load<GameObject>("Prefabs/Lobby/Match/MatchLobbyPanel").GetComponent<Lobby.Match.MatchLobbyPanel>();
        Lobby.Match.MatchTypeTab matchTabs = matchLobby.transform.Find("MatchTypeTab").gameObject.AddComponent<Lobby.Match.MatchTypeTab>();
        Unfill(matchTabs, "Panel");
        Unfill(matchTabs, "RollCon");
        Host.Strict(matchTabs.gameObject);
        matchTabs.Panel = matchLobby;
        Host.AddPrefab("Prefabs/Lobby/Match/MatchLobbyListScroll", typeof(Lobby.Match.MatchListZone), typeof(UIScrollView), typeof(UIDragScrollView));
        GameObject matchList = Resources.Load<GameObject>("Prefabs/Lobby/Match/MatchLobbyListScroll");
        matchList.transform.Find("Grid").gameObject.AddComponent<UIGrid>();
        Unfill(matchList.GetComponent<Lobby.Match.MatchListZone>(), "Panel");
        Host.Strict(matchList);
        // A match row's major button (sign up, enter, play) is a child of the row.
        Host.AddPrefab("Prefabs/Lobby/Match/MatchListItem", typeof(Lobby.Match.MatchItemObject));
        Resources.Load<GameObject>("Prefabs/Lobby/Match/MatchListItem").transform.Find("MajorButton").gameObject.AddComponent<Lobby.Match.MatchItemMajorButton>();
        // The signup success box's labels hold the templates its Show fills.
        Host.AddPrefab("Prefabs/Lobby/Match/OlympicSignupSuccessAlert", typeof(Lobby.Match.OlympicSignupSuccessAlert));
        Lobby.Match.OlympicSignupSuccessAlert signedUp = Resources.Load<GameObject>("Prefabs/Lobby/Match/OlympicSignupSuccessAlert").GetComponent<Lobby.Match.OlympicSignupSuccessAlert>();
        signedUp.LabelName.text = signedUp.LabelStartTime.text = signedUp.LabelFee.text = "{0}";
        // The match details' tabs for their three pages (the rules page's second); the Olympic
        // ranking tab's page, which its toggle turns on, joins their group. The panel creates
        // nothing but its close button.
        MatchDetailsPanel details = (MatchDetailsPanel)Tabs("Prefabs/MatchDetails", typeof(MatchDetailsPanel), "TabButtons", "Tab_OnValueChange",
            "MatchDetailsSprite/Tab1Button", "MatchDetailsSprite/Tab2Button", "MatchDetailsSprite/Tab3Button");
        Lobby.Match.OlympicRankingPage ranking = details.transform.Find("MatchDetailsSprite/OlympicRankingPage").gameObject.AddComponent<Lobby.Match.OlympicRankingPage>();
        ranking.ToggleTabButton.onChange.Add(new EventDelegate(ranking, "OnValueChange"));
        ranking.ToggleTabButton.group = details.TabButtons[0].group;
        Host.Strict(details.gameObject, "CloseSprite");
        // The friends-to-play panel holds the friends' private-room list and the friend score
        // ranking (its removal marks both to be fetched again).
        Host.AddPrefab("Prefabs/FriendToPlayRoot", typeof(@global.OnlineFriendUI));
        Resources.Load<GameObject>("Prefabs/FriendToPlayRoot").transform.Find("FriendPrivateRoom").gameObject.AddComponent<FriendPrivateRoom>();
        Resources.Load<GameObject>("Prefabs/FriendToPlayRoot").transform.Find("FriendScoreRanking").gameObject.AddComponent<FriednScoreRanking>();
        // The exchange records' entries zone is their scroll view, which takes drags and holds the grid.
        Host.AddPrefab("Prefabs/Lobby/Exchange/ExchangeRecordPopup", typeof(ValviDor.Exchange.ExchangeRecordPopup));
        ValviDor.Exchange.ExchangeRecordPopup records = Resources.Load<GameObject>("Prefabs/Lobby/Exchange/ExchangeRecordPopup").GetComponent<ValviDor.Exchange.ExchangeRecordPopup>();
        Unfill(records, "EntriesScrollView");
        records.EntriesScrollView = records.EntriesZoneContainer.AddComponent<UIScrollView>();
        records.EntriesZoneContainer.AddComponent<UIDragScrollView>();
        records.EntriesGrid.transform.parent = records.EntriesZoneContainer.transform;
        // A mission card's button carries only its UIButton: the card adds the award or exchange script.
        Host.AddPrefab("Prefabs/MissionItem", typeof(MissionItem));
        GameObject missionButton = Resources.Load<GameObject>("Prefabs/MissionItem").GetComponent<MissionItem>().MissionCommonButtonGo;
        Host.Strict(missionButton);
        missionButton.AddComponent<UIButton>();
    }

    // A reference the prefab sets itself: no placeholder for it (one left empty stays so in the
    // instances of a strict object).
    static void Unfill(Component c, string name)
    {
        System.Reflection.FieldInfo field = c.GetType().GetField(name);
        Component filled = field.GetValue(c) as Component;
        if (filled != null)
            UnityEngine.Object.DestroyImmediate(filled.gameObject);
        field.SetValue(c, null);
    }

    // A prefab's tab list as its inspector sets it: the list (or array) field holds the toggles named
    // by these fields or children (in order), one group, and each toggle's change calls METHOD on the script
    // (with the toggle, when METHOD takes it).
    static MonoBehaviour Tabs(string path, Type script, string list, string method, params string[] toggles)
    {
        Type[] t = { script };
        Host.AddPrefab(path, t);
        MonoBehaviour owner = (MonoBehaviour)((GameObject)Resources.Load(path)).GetComponent(t[0]);
        System.Reflection.FieldInfo field = t[0].GetField(list);
        UIToggle[] tabs = new UIToggle[toggles.Length];
        int group = path.GetHashCode();
        for (int i = 0; i < toggles.Length; i++)
        {
            System.Reflection.FieldInfo named = t[0].GetField(toggles[i]);
            tabs[i] = named != null ? (UIToggle)named.GetValue(owner) : owner.transform.Find(toggles[i]).gameObject.AddComponent<UIToggle>();
            tabs[i].group = group;
            EventDelegate call = new EventDelegate(owner, method);
            if (call.parameters.Length > 0)
                call.parameters[0].obj = tabs[i];
            tabs[i].onChange.Add(call);
        }
        if (field.FieldType.IsArray)
            field.SetValue(owner, tabs);
        else
            foreach (UIToggle tab in tabs)
                ((System.Collections.IList)field.GetValue(owner)).Add(tab);
        return owner;
    }

    // The shipped StreamingAssets folder: 002_ValviDor/StreamingAssets in the repository above the executable.
    static string FindStreamingAssets()
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "002_ValviDor");
            if (Directory.Exists(candidate))
                return Path.Combine(candidate, "StreamingAssets");
        }
        return Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }
}
