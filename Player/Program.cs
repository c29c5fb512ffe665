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

    static void Splash()
    {
        Host.Root("Splash", typeof(global::Splash), typeof(VelmeDor.U3DAutomation.U3DAutomationBehaviour));
    }

    // The lobby: the NGUI root holds the lobby's manager; the code opens its panels under the root
    // by name and tests those names, so the root creates nothing it doesn't list. The bottom bar's
    // buttons carry their own scripts; the mode buttons call the manager the scene wires them to.
    static void XuanChang()
    {
        GameObject root = UIRoot();
        Host.Strict(root, "Camera", "Entries");
        Host.Child(root, "BackButton", Scripts("UIBackButton"));
        GameObject bottomBar = Host.Child(root, "bottomBar");
        Host.Child(bottomBar, "Mission", Scripts("MissionInGame"));
        Host.Child(bottomBar, "Mail", Scripts("Mail2.MailPanelLaunchButtonRedDot"));
        Host.Child(bottomBar, "MyBag", Scripts("MyBag.MyBagRefresh"));
        Host.Child(bottomBar, "BuluoContainer", Scripts("Buluo"));
        Host.Child(bottomBar, "ServiceContainer", Scripts("Service"));
        Add(bottomBar, "Lobby.BottomNavigationBar");
        Host.Child(Host.Child(root, "partitionContent"), "MatchButton", Scripts("TipOfMatchModeButton"));
        Host.Child(Host.Child(Host.Child(root, "topBar"), "BrokeShopButton"), "BrokeShopAccess", Scripts("BrokeShopAccess"));
        Host.Child(root, "ActivityCenter", Scripts("ActivityCenter"));
        Host.Child(root, "Activities", Scripts("ActivitiesUI"));
        Add(root, "UIEventManager", "AddQQorWXFriend", "Lobby.PopupsController");
        Popups(root.GetComponent<Lobby.PopupsController>(), "Update.PopupController", "Lobby.NoticeBoard.PopupController",
            "Lobby.Tutorial.EntryPopupController", "Lobby.Tutorial.CompletePopupController", "Lobby.DailyBonus.PopupController");
        Wire(Plain(root, "ModeSelectButtons", "ModeSelectButtons"), "LobbyManager", "UIEventManager");
        Host.Root("InviteFriendManager", Scripts("InviteFriendManager"));
        Host.Root("OlympicReminder", Scripts("Lobby.Match.OlympicReminder"));
    }

    // The popups the lobby shows in turn on entry (the controller's inspector list): each prefab
    // carries its script and the destroy event that moves the chain on.
    static void Popups(Lobby.PopupsController controller, params string[] scripts)
    {
        List<GameObject> prefabs = new List<GameObject>();
        foreach (Type t in Scripts(scripts))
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
        GameObject panel = Host.Child(root, "Panel", Scripts("LoginManager"));
        Component manager = panel.GetComponents<MonoBehaviour>().Length > 0 ? panel.GetComponents<MonoBehaviour>()[0] : null;
        foreach (string bar in new[] { "LoginBariAndroid", "LoginBariOSHasWeChat", "LoginBariOSNoWeChat" })
        {
            GameObject buttons = Host.Child(panel, bar);
            Bind(Host.Child(buttons, "QQButton", typeof(UIButton)), manager, "onQQButtonClick");
            Bind(Host.Child(buttons, "WeChatButton", typeof(UIButton)), manager, "onWeChatButtonClick");
        }
        Add(root, "Login");
        Host.Root("UpdateProgressCallback", Scripts("UpdateProgressCallback"));
    }

    // An inspector binding: a click on the button calls METHOD(button) on the script.
    static void Bind(GameObject button, Component script, string method)
    {
        if (script == null)
            return;
        EventDelegate call = new EventDelegate((MonoBehaviour)script, method);
        call.parameters[0].obj = button;
        button.GetComponent<UIButton>().onClick.Add(call);
    }

    // The table: the view, its data and the overlays on the NGUI root (they fetch each other with
    // GetComponent); the friend-room and match overlays start disabled and their panels hidden,
    // PlaySceneData enables them by room type.
    // The root holds the table's named parts and creates nothing else, so the panels the code opens
    // under it by name are found only once opened.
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
        Host.Child(Host.Child(root, "Buttons"), "TipButton", Scripts("TipOutCardTest"));
        Host.Child(root, "OnlyChoiceUI", Scripts("ValviDor.MainGame.OnlyChoiceUI"));
        Host.Child(root, "Envelope", Scripts("MainGame.Friend.NewMainGame.EnvelopeController"));
        Host.Child(root, "NetworkTime", Scripts("NetworkTime"));
        Host.Child(root, "MissionButton", Scripts("MissionInGame"));
        foreach (Type t in Scripts("FriendGameUI", "CompetitionGameUI"))
            ((Behaviour)root.AddComponent(t)).enabled = false;
        Add(root, "ValviDor.Model.CounterTimer", "ValviDor.Model.CardDataLogic", "ValviDor.Model.PlaySceneData", "GameRecord",
            "MainGameViewController", "Chat", "GiftSystem");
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
        foreach (string name in new[] { "Tip Box 01", "Tip Box 11", "Tip Label 11" })
            Host.Child(root, name).SetActive(false);
        CallButtons(root);
        Add(root, "ValviDor.Model.TutorialPlaySceneData", "ValviDor.Model.TutorialCardDataLogic", "ValviDor.Model.TutorialCounterTimer",
            "TutorialViewController");
    }

    // The NGUI root every scene has ("UI Root", found by name and by type) with its camera.
    static GameObject UIRoot()
    {
        GameObject root = Host.Root("UI Root", typeof(global::UIRoot));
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

    // A scene names its scripts by class, as Unity's scene files do; a script whose class isn't built
    // is missing, and Unity logs it and leaves it out.
    static Type[] Scripts(params string[] names)
    {
        List<Type> types = new List<Type>();
        foreach (string name in names)
        {
            Type t = typeof(global::Splash).Assembly.GetType(name);
            if (t == null)
                Debug.LogError("The referenced script (" + name + ") on this Behaviour is missing!");
            else
                types.Add(t);
        }
        return types.ToArray();
    }

    static void Add(GameObject go, params string[] scripts)
    {
        foreach (Type t in Scripts(scripts))
            go.AddComponent(t);
    }

    // An object whose serialized references the scene sets (Wire): made plain, so nothing fills them.
    static Component Plain(GameObject parent, string name, string script)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        Type[] t = Scripts(script);
        return t.Length == 0 ? null : go.AddComponent(t[0]);
    }

    // A scene reference: the field named on the component points at the first object of that script.
    static void Wire(Component c, string field, string script)
    {
        Type[] t = Scripts(script);
        if (c != null && t.Length > 0)
            c.GetType().GetField(field).SetValue(c, UnityEngine.Object.FindObjectOfType(t[0]));
    }

    // Prefabs whose own script does its work in Awake/Start without anyone fetching it: path -> component types.
    static void RegisterPrefabs()
    {
        Prefab("Prefabs/SetingPanel", "Setting");
        Prefab("Prefabs/guanyuPanel", "About");
        Prefab("Prefabs/bangzhuPanel", "Help");
        Prefab("Prefabs/fankuiPanel", "Feedback");
        Prefab("Prefabs/Lobby/Mail/MailPanel", "Mail2.MailPanel");
        Prefab("Prefabs/Popup/LuckyWheel", "LuckyWheel");
        Prefab("Prefabs/TutorialAcceptAward", "TutorialAcceptAward");
        Prefab("Prefabs/Game/LianDaStore", "LianDaStore");
        Prefab("Prefabs/Game/Share Normal", "NormalShare");
        Prefab("Prefabs/Match/MatchShare", "MatchShare");
        Prefab("Prefabs/Game/Bubble Left", "ChatBubble");
        Prefab("Prefabs/Game/Bubble Right", "ChatBubble");
        // The result's score effects: a sprite and the amount's label.
        Host.AddPrefab("Prefabs/Prefabs_effects/AddMoney", typeof(UISprite), typeof(UILabel));
        Host.AddPrefab("Prefabs/Prefabs_effects/DeleteMoney", typeof(UISprite), typeof(UILabel));
    }

    static void Prefab(string path, params string[] scripts)
    {
        Host.AddPrefab(path, Scripts(scripts));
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
