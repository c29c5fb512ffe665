/*
 * Lazily created singleton that owns the friend module's state and routes friend operations to the
 * TSDK bridge. The Instance getter builds a persistent GameObject on first access, and adding the
 * component runs Awake, which creates the request box, adapter, prompt, request switch and event
 * manager before Instance returns. Public operations such as SendRequest, AcceptRequest and
 * RemoveFriend only choose an Action value and pass it to the adapter; results arrive later in the
 * adapter's message handlers. Once the object is destroyed or the application quits, a static flag
 * makes Instance return null from then on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ValviDor.Friend;

public class FriendManager : MonoBehaviour
{
    #region 普通字段
    public RequestBox Requests;
    Adapter Adapter;
    public ValviDor.Friend.Prompt Prompt;
    public EnableRequestSwitch EnableRequest;

    /// <summary>
    /// Nicknames keyed by uin; Awake starts it empty.
    /// </summary>
    public Dictionary<uint, string> DeletedFriendNicknames;

    /// <summary>
    /// 事件管理工具。
    /// 这个成员用于让游戏的其他模块响应好友模块的行为。
    /// </summary>
    public EventManager Events;
    #endregion

    #region 实现单例模式
    private bool _already_initialized;
    /// <summary>
    /// Static so it outlives the component; once OnDestroy or OnApplicationQuit sets it, Instance
    /// neither creates nor returns an object.
    /// </summary>
    private static bool _already_destroyed;
    private static FriendManager _instance;
    /// <summary>
    /// Ensures only the first Instance access builds the GameObject; later accesses reuse
    /// _instance.
    /// </summary>
    private static bool _already_created = false;
    #endregion

    #region 静态方法
    #endregion

    #region 非静态方法

    #region 构造方法

    private void Awake()
    {
        this._already_initialized = false;

        this.Requests = new RequestBox();
        // Built before the switch because EnableRequestSwitch takes it as an argument; the Adapter
        // constructor also registers the TSDK message handlers, so they exist as soon as Awake
        // runs.
        this.Adapter = new Adapter(this);
        this.Prompt = new ValviDor.Friend.Prompt(this);
        this.EnableRequest = new EnableRequestSwitch(this, Adapter);
        this.Events = new EventManager();

        this.DeletedFriendNicknames = new Dictionary<uint, string>();
    }
    private void Start() { }
    private void OnDestroy() { _already_destroyed = true; }
    #endregion

    #region 向 TSDK 发起操作
    public void RefreshList()
    {
        this.Adapter.GetList();
    }
    public void RemoveFriend(uint uin, TSDKPlatform account)
    {
        Adapter.DoAction(ValviDor.Friend.Action.Remove, uin, account);
    }
    public void RefreshRequestList()
    {
        this.Adapter.GetRequestList();
    }
    #endregion
    #region 通过 Request 对象发送 TSDK 操作
    public void SendRequest(uint uin, TSDKPlatform account)
    {
        Adapter.DoAction(ValviDor.Friend.Action.Add, uin, account);
    }

    public void AcceptRequest(uint uin)
    {
        this.ResponseRequest(uin);
    }
    public void DeclineRequest(uint uin)
    {
        this.ResponseRequest(uin, false);
    }

    /// <summary>
    /// The pending request supplies the account type for the TSDK message; a uin with no entry in
    /// Requests sends nothing and gives no prompt.
    /// </summary>
    private void ResponseRequest(uint uin, bool accept = true)
    {
        Request req = this.Requests.Find(uin);
        if (req != null)
        {
            this.Adapter.DoAction(
                (accept ? ValviDor.Friend.Action.Accept : ValviDor.Friend.Action.Decline),
                uin,
                req.AccountType
            );
        }
        else { return; };
    }
    #endregion
    public void Initialize()
    {
        if (!_already_initialized)
        {
        }

        _already_initialized = true;
    }
    #endregion

    #region 指定访问器
    /// <summary>
    /// Example: the first call creates the GameObject, adds the component (running Awake), keeps it
    /// across scene loads and calls Initialize; later calls return the same object, and after
    /// destruction or quit every call returns null.
    /// </summary>
    public static FriendManager Instance
    {
        get
        {
            if (_already_destroyed)
            {
                return null;
            }
            else if (!_already_created)
            {
                GameObject go = new GameObject("FriendManager");
                _instance = go.AddComponent<FriendManager>();
                DontDestroyOnLoad(go);
                _already_created = true;

                _instance.Initialize();
            }
            return _instance;
        }
    }
    #endregion

    void OnApplicationQuit()
    {
        _already_destroyed = true;
    }
}
