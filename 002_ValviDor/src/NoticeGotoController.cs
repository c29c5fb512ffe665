/*
 * Turns a notice's link URL into an in-game jump or a web page. Init parses the URL: key=value
 * pairs in its last '/'-separated segment are stored, and if none are found the whole URL is kept
 * as a web address. ButtonName maps the "scenetype" value to a button sprite name. Show either
 * calls the matching handler with the "detailtype" integer or opens the web address, then invokes
 * GotoClearNotice. One lazily created instance is shared, so each Init replaces the previous
 * notice's state and must come before ButtonName or Show.
 */
using System;
using System.Collections.Generic;

public class NoticeGotoController
{
    /// <summary>
    /// GetInt returns this when a key is missing or not numeric. Show dispatches only when detail
    /// is above it, so 0 is a valid detail.
    /// </summary>
    private const int m_defaultValue = -1;

    private const string m_KeyOne = "scenetype";
    private const string m_KeyTwo = "detailtype";

    /// <summary>
    /// Assigned in PopupController.Start and invoked at the end of every Show.
    /// </summary>
    public Action GotoClearNotice;
    /// <summary>
    /// "scenetype" is parsed with Enum.Parse, so the URL gives either a member name spelled
    /// exactly, such as eShop, or its number, such as 4 for eShop.
    /// </summary>
    public enum Func
    {
        eDefault,
        eMission,
        eMail,
        eActivity,
        eShop,
        eQuickGame,
        Undetermined,
        eOlympicMatch
    }
    private delegate void Goto(int detail);
    private const string LOGPREFIX = "Notice Goto: ";

    /// <summary>
    /// Each of the eight Func members has an entry here and in m_ButtonMap, so any declared member
    /// resolves in both maps.
    /// </summary>
    private Dictionary<Func, Goto>       m_GotoMap = new Dictionary<Func, Goto>();
    private Goto                         m_NoticeGotoFunc;
    private int                          m_DetailType;
    private string                       m_ButtonType;
    private Dictionary<Func, string>     m_ButtonMap = new Dictionary<Func, string>();
    private string                       m_WebUrl;
    /// <summary>
    /// Null until the first Init, which replaces it each time.
    /// </summary>
    private Dictionary<string, string>   m_ObjectCollection;
    private string                       m_ButtonName;

    private static NoticeGotoController instance = null;
    public static NoticeGotoController Instance
    {
        get 
        {
            if( instance == null )
            {
                instance = new NoticeGotoController();
            }

            return instance;
        }
    }

    private NoticeGotoController()
    {
        m_GotoMap.Add(Func.eDefault, new Goto(GotoDefault));
        m_GotoMap.Add(Func.eMission, new Goto(GotoMission));
        m_GotoMap.Add(Func.eMail, new Goto(GotoMail));
        m_GotoMap.Add(Func.eActivity, new Goto(GotoActivity));
        m_GotoMap.Add(Func.eShop, new Goto(GotoShop));
        m_GotoMap.Add(Func.eQuickGame, new Goto(GotoQuickGame));
        m_GotoMap.Add(Func.Undetermined, new Goto(Undetermined));
        m_GotoMap.Add(Func.eOlympicMatch, new Goto(GotoOlympicMatch));

        m_ButtonMap.Add(Func.eDefault, "chakan");
        m_ButtonMap.Add(Func.eMission, "chakan");
        m_ButtonMap.Add(Func.eMail,    "GotoGet");
        m_ButtonMap.Add(Func.eActivity,"GotoGet");
        m_ButtonMap.Add(Func.eShop,    "GotoBuy");
        m_ButtonMap.Add(Func.eQuickGame,   "GotoGame");
        m_ButtonMap.Add(Func.Undetermined, "GotoGame");
        m_ButtonMap.Add(Func.eOlympicMatch, "GotoGame");
    }

    private void GotoMission(int detail)
    {
        Singleton<UIEventManager>.Instance.ShowMissionSystemGUI();
    }
    
    /// <summary>
    /// Detail 0 opens the friend tab and 1 the system tab. Any other value opens the panel on its
    /// default tab.
    /// </summary>
    private void GotoMail(int detail)
    {
        UnityEngine.Object obj = UnityEngine.Resources.Load("Prefabs/Lobby/Mail/MailPanel") as UnityEngine.GameObject;
        UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
        UnityEngine.GameObject mailPanelBundle = NGUITools.AddChild( root.gameObject, (UnityEngine.GameObject)obj);
        Mail2.MailPanel mailPanel = mailPanelBundle.GetComponent<Mail2.MailPanel>();
        if( detail == 0 )
        {
            mailPanel.ToggleTab(Mail2.Type.FriendMail);
            
        }
        else if( detail == 1 )
        {
            mailPanel.ToggleTab(Mail2.Type.SystemMail);
        }
    }

    /// <summary>
    /// Needs an ActivityCenter object in the scene. The detail is ignored.
    /// </summary>
    private void GotoActivity(int detail)
    {
        ActivityCenter activity_center = UnityEngine.GameObject.FindObjectOfType<ActivityCenter>();
        activity_center.ShowActivityCenter();

    }
    
    private void GotoShop(int detail)
    {
        StoreNew.ShowStore(detail);
    }
    
    /// <summary>
    /// Detail selects the SceneDetailItems whose FieldType matches, in config order. With a known
    /// coin count, the first entry with min &lt; coin &lt;= max wins, where max -1 means no limit.
    /// If none wins, the entry with the smallest RecommendMinBean is used when 0 &lt;= coin &lt;=
    /// that minimum. Example with A(0, 1000) and B(1000, -1): coin 500 picks A, 5000 picks B, and 0
    /// falls back to A. With no coin value known, nothing is entered and only a log line is
    /// written.
    /// </summary>
    private void GotoQuickGame(int detail)
    {
        if( TSDKWrapper.Instance  ) {
            Logger.Log("Sylvanas field = " + detail);

            
            IOSPrivateConfig cfg = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
            System.Collections.IEnumerator etor = null;
            List<SceneDetailItem> entryList = new List<SceneDetailItem>();
            if( cfg.SceneDetailList != null) {
                etor = cfg.SceneDetailList.GetEnumerator();
                while(etor.MoveNext()) {
                    var item = (SceneDetailItem)etor.Current;
                    if( item.FieldType == detail ) {
                        entryList.Add( item );
                    }
                }
            }
            if( entryList.Count <= 0 ) {
                Logger.Log("Bad Configuration!!!!!!!Quick enter FAILED");
                return;
            }
            // 65535 marks that no scene has been picked yet. The checks below test for it.
            uint scene_id = 65535;
            if (LocalStorage.Coin.HasValue) {
                int minScale = Int32.MaxValue;
                uint minScaleSceneID = scene_id;
                etor = entryList.GetEnumerator();
                while( etor.MoveNext() ) {
                    var one_enty = (SceneDetailItem) etor.Current;
                    int min_bean = one_enty.RecommendMinBean;
                    int max_bean = one_enty.RecommendMaxBean;
                    if( min_bean < minScale ) {
                        minScale = min_bean;
                        minScaleSceneID = one_enty.SceneID;                    
                    }
                    long upper_bound = max_bean == -1 ? long.MaxValue : max_bean;
                    Logger.Log("Sylvanas _ciel = " + upper_bound.ToString());
                    if (LocalStorage.Coin.Value <= upper_bound && LocalStorage.Coin.Value > min_bean) {
                        scene_id = one_enty.SceneID;
                        break;
                    }
                }
                if(scene_id == 65535) {
                    if(LocalStorage.Coin.Value <= minScale && LocalStorage.Coin.Value >= 0) {
                        scene_id = minScaleSceneID;
                    }
                }
                // The coin count fits no entry and lies outside the fallback range, so an alert is
                // shown and nothing is entered.
                if (scene_id == 65535) {
                    Alert.ShowAlert("您的豆子太多啦，高倍场适合您", () => { }, null, AlertType.NORMAL);

                    return;
                }
            }

            if (scene_id != 65535) {
                LocalStorage.IsQuickGame = true;
                QuickEnterGame.Enter(scene_id, null, ROOM_TYPE.NORMAL);
            } else {
                Logger.Log("Bad Configuration!!!!!!!Quick enter FAILED by Invalid SceneID");
            }
        }
    }
    /// <summary>
    /// Treats the detail as an id and tries three lookups in turn: a friend-room scene opens a
    /// private room, a challenge match enters the match, and a scene detail enters the scene. A
    /// match's MinBean or MaxBean below 0 skips that limit's check.
    /// </summary>
    private void Undetermined(int detail)
    {
        if( TSDKWrapper.Instance ) {
            FriendToPlaySceneinfo friendInfoData  = GetFriendToPlayData((uint)detail);
            if(friendInfoData != null)//freindroom
            {
                CreatePrivateRoom.Enter((uint)detail, -1);
                Logger.Log(string.Format("CreateFriendRoom:===========>>{0}", detail));
                return;
            }
            Config.Match.MatchItem matchData  = GetChallengeMatchSceneData((uint)detail);
            if(matchData != null)
            {
                Lobby.Match.MatchLobbyPanel.Type = Lobby.Match.MatchType.Challenge;
                if(matchData.SignupLimit.MinBean >= 0)
                {
					if (LocalStorage.Coin.HasValue && LocalStorage.Coin.Value < matchData.SignupLimit.MinBean) {
                        // The alert's confirm action opens the store on tab 0.
                        Alert.ShowAlert("您的豆子太少啦，去商城买点吧！", () => {
                            StoreNew.ShowStore (0);
                        }, () => { }, AlertType.NORMAL);

                        return;
                    }
                }
                if(matchData.SignupLimit.MaxBean >= 0)
                {
					if (LocalStorage.Coin.HasValue && LocalStorage.Coin.Value > matchData.SignupLimit.MaxBean) {
                        Alert.ShowAlert("您的豆子太多啦，欢迎您参加其他比赛！", () => { }, null, AlertType.NORMAL);

                        return;
                    }
                }
                QuickEnterGame.Enter(matchData.ID, "正在进入比赛，请稍候…", ROOM_TYPE.CHALLENGE_MATCH);
                return;
            }
            SceneDetailItem tempData = GetSceneData((uint)detail);
            if(tempData == null)
            {
                Logger.Log("Bad Configuration!!!!!!!Load game scene FAILED");
                return;
            }
    
            uint sceneID = tempData.SceneID;
            int min_bean = tempData.MinBean;
            int max_bean = tempData.MaxBean;
            Logger.Log("sceneID = " + sceneID.ToString()  + " minbean = " + min_bean.ToString() + " maxbean = " + max_bean.ToString());
            if (LocalStorage.Coin.HasValue) {
                //临时性修改：免密、扫雷  场次给权限 不检查闷死
                if (sceneID != 1243 && sceneID != 5243 && sceneID != 10243 && sceneID != 14243)
                {
					// The minimum check is skipped for the four scene ids above, but the maximum
					// check below still applies to them.
					if (LocalStorage.Coin.Value < min_bean) {
					

                        // Confirm opens the store on tab 0. The other button opens RequestBean.
                        Alert.ShowAlert("您的豆子太少啦，去商城买点吧", () =>
                        {
                            StoreNew.ShowStore(0);
                        }, () =>
                        {
                            RequestBean.ShowRequestBean();
                        }, AlertType.NORMAL);

                        return;
                    }
                }
                // max_bean -1 means the scene has no upper limit.
                if (max_bean != -1) {
					if (LocalStorage.Coin.Value > max_bean) {
                        Alert.ShowAlert("您的豆子太多啦，高倍场适合您", () => { }, null, AlertType.NORMAL);

                        return;
                    }
                }
            }
            Logger.Log("Hatred Click Button sceneID!!!!" + sceneID);
            QuickEnterGame.Enter(sceneID, null, ROOM_TYPE.NORMAL);
        }
    }

    /// <summary>
    /// The match type is set before the lobby switch. The detail is ignored.
    /// </summary>
    private void GotoOlympicMatch(int detail)
    {
        Lobby.Match.MatchLobbyPanel.Type = Lobby.Match.MatchType.Olympic;
        Singleton<UIEventManager>.Instance.FromModeSelect_ToMatchLobby();
    }

    /// <summary>
    /// Linear search of the challenge-match config. It returns the first item whose ID matches, or
    /// null when none matches or the list is null.
    /// </summary>
    private Config.Match.MatchItem GetChallengeMatchSceneData(uint sceneID)
    {
        System.Collections.IEnumerator etor = null;
        IEnumerable<Config.Match.MatchItem> matchs = ConfigProvider.Instance.GetConfig<Config.Match.Root>().ChallengeMatch;
        if(matchs != null) {
            etor = matchs.GetEnumerator();
            while(etor.MoveNext()) {
                var matchInfo = (Config.Match.MatchItem)etor.Current;
                if(matchInfo.ID == sceneID) {
                    return  matchInfo;
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the first friend-to-play entry with a matching SceneID, or null. A null array counts
    /// as empty.
    /// </summary>
    private FriendToPlaySceneinfo GetFriendToPlayData(uint sceneID)
    {
        FriendToPlaySceneinfo[] friendInfoList = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().FriendToPlayinfo;
        for(int i = 0; friendInfoList != null && i < friendInfoList.Length; i++ )
        {
            if(sceneID == friendInfoList[i].SceneID)
            {
                return friendInfoList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first scene detail with a matching SceneID, or null. A missing config or list
    /// also gives null.
    /// </summary>
    private SceneDetailItem GetSceneData(uint sceneID)
    {
        IOSPrivateConfig cfg = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        System.Collections.IEnumerator etor = null;
        if( cfg != null && cfg.SceneDetailList != null) {
            etor = cfg.SceneDetailList.GetEnumerator();
            while(etor.MoveNext()) {
                    var item = (SceneDetailItem)etor.Current;
                    if( item.SceneID == sceneID ) {
                        return item;
                }
            }
        }
        return null;
    }

    private void GotoDefault(int detail)
    {
        Logger.Log("Notice Goto: There has no goto function");
    }

    /// <summary>
    /// Clears both per-notice fields before parsing, so nothing from the previous notice remains.
    /// Parse may then set m_WebUrl.
    /// </summary>
    public void Init( string url )
    {
        m_ObjectCollection = new Dictionary<string, string>();
        m_WebUrl = string.Empty;
        Parse(url, m_ObjectCollection);
    }

    public void Show()
    {
        // An empty m_WebUrl means the URL was parsed into pairs. For example, a last segment of
        // "scenetype=eShop&detailtype=2" ends in StoreNew.ShowStore(2).
        if( m_WebUrl == string.Empty)
        {
            m_NoticeGotoFunc = null;
            m_NoticeGotoFunc = m_GotoMap[GetFunc(m_KeyOne, m_ObjectCollection)];
            m_DetailType = GetInt(m_KeyTwo, m_ObjectCollection);

            // A missing or non-numeric detailtype gives -1, and then no handler runs, not even
            // GotoDefault.
            if( m_DetailType > m_defaultValue )
            {
                m_NoticeGotoFunc.Invoke(m_DetailType);
            }
            else
            {
                Logger.Log("Notice Goto: There has no goto function");
            }
            
        }
        else
        {
            Apollo.IApolloCommonService iACS = (Apollo.IApollo.Instance.GetService(Apollo.CommonService.ServiceName) as Apollo.IApolloCommonService);

			iACS.OpenUrl(m_WebUrl);
        }
        GotoClearNotice.Invoke();
    }

    /// <summary>
    /// Uses the same scenetype lookup as Show, so it needs Init first. A missing scenetype gives
    /// "chakan", the eDefault button.
    /// </summary>
    public string ButtonName
    {
        get{ return m_ButtonMap[GetFunc(m_KeyOne, m_ObjectCollection)];}
    }

    /// <summary>
    /// Pairs are read only when the URL has more than three '/'-separated pieces, and only from the
    /// last piece. Pairs are split on '&amp;' and then on '='. Items without '=' are skipped, a
    /// repeated key keeps its last value, and "a=b=c" stores "b" under "a". A null or empty URL
    /// only logs an error and leaves m_WebUrl empty.
    /// </summary>
    private void Parse( string src, Dictionary<string, string> collection )
    {
        if( src == null || src.Length == 0 )
        {
            Apollo.ADebug.LogError ("url is null");
                
            return;
        }
        
        string[] urlSplits = src.Split( new char[]{ '/' } );
        
        if( urlSplits.Length > 3 )
        {
            string action                       = urlSplits[ urlSplits.Length - 1 ];
            string[] manyActions                = action.Split( new char[]{ '&' } );
             
            foreach( string item in manyActions )
            {
                string[] strActions = item.Split( new char[]{ '=' } );
                if( strActions.Length > 1 )
                {
                    if( collection.ContainsKey(strActions[0]) )
                    {
                        collection[strActions[0]] = strActions[1];
                    }
                    else
                    {
                        collection.Add( strActions[0], strActions[1] );
                    }
                }
            }

        }

        // URLs sought for website
        if ( 0 == collection.Count ) {
            m_WebUrl = src;
        }


    }

    /// <summary>
    /// Returns eDefault when the key is missing or the collection is empty. An unknown name makes
    /// Enum.Parse throw ArgumentException.
    /// </summary>
    public Func GetFunc(string objName, Dictionary<string, string> collection)
    {
        Func retFunc = Func.eDefault;
        if( objName == null || collection.Count == 0 )
        {
            return retFunc;
        }
        
        if( collection.ContainsKey(objName ) )
        {
            string value = collection[objName];
            retFunc = (Func)Enum.Parse( typeof(Func), value );
        }
        
        return retFunc;
    }
    
    /// <summary>
    /// For example, "2" gives 2, while "two" or a missing key gives -1.
    /// </summary>
    public int GetInt(string objName, Dictionary<string, string> collection)
    {
        if( objName == null || collection.Count == 0 )
        {
            return m_defaultValue;
        }
        
        if( collection.ContainsKey(objName) )
        {
            string value = collection[objName];
            int    ret   = 0;
            if( Int32.TryParse(value, out ret) )
            {
                return ret;
            }
        }
        
        return m_defaultValue;
    }
}
