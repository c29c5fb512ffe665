/*
 * Renders the friend requests held in FriendManager.Requests into an NGUI grid and keeps the grid
 * in step with that box. Awake caches the manager, Start draws the current requests once and then
 * subscribes to the box's refresh, remove and modification events, and OnDestroy detaches those
 * handlers. A refresh rebuilds every row from the prefab, a removal destroys the one matching row,
 * and any modification switches between the empty-list and non-empty tips. Short lists are padded
 * with hidden placeholder rows up to four.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using ValviDor.Friend;

/// <summary>
/// 负责展示好友申请列表
/// </summary>
public class FriendRequestsUI : MonoBehaviour
{
    [Header("指定所需的 UI 元素.")]
    public UIElements Elements;

    /// <summary>
    /// Null when FriendManager.Instance was already null in Awake; Start and InitialRender then
    /// skip all work, so no handlers are attached.
    /// </summary>
    private FriendManager Manager;

    private void InitialRender()
    {
        if (this.Manager != null)
        {
            this.RenderFriendRequestList(Manager.Requests.Get());
            this.ShowOrHideNoItemIndicator();
        }
    }

    /// <summary>
    /// 此方法用于向 Requests 容器塞请求啊！
    /// 它将会清空 List 中的子项目，把传入的请求全部塞入 UIGrid 容器
    /// </summary>
    /// <param name="requests">请求数据</param>
    private void RenderFriendRequestList(ReadOnlyCollection<Request> requests)
    {
        if (requests != null)
            Logger.Log(string.Format("Friend, Requests UI: Start rendering {0} requests.", requests.Count));

        // Clear Up Existing
        FriendRequestItemUI[] existings = this.Elements.RequestGrid.transform.GetComponentsInChildren<FriendRequestItemUI>();
        // Old rows are removed with DestroyImmediate rather than Destroy so they are gone before
        // the grid is searched again after the new rows are added.
        for (int i = 0; i < existings.Length; i++)
        {
            GameObject.DestroyImmediate(existings[i].gameObject);
        }

        // Instantiate Prefabs
        GameObject prefabs = (Resources.Load("Prefabs/FriendRequestItem") as GameObject);
        // A null collection still clears the grid and creates no rows.
        for (int i = 0; requests != null && i < requests.Count; i++)
        {
            // Create New Item Instance and Get Its Controller
            GameObject go = NGUITools.AddChild(this.Elements.RequestGrid.gameObject, prefabs);
            FriendRequestItemUI work = go.GetComponent<FriendRequestItemUI>();

            // Render
            Request request = requests[i];
            // Forces the row's content visible, since the same prefab is also used for
            // placeholders.
            work.SetAsPlaceholder(false);
            work.Uin = request.Uin;
            ImageProvider.Instance.SetRemoteImage(work.Elements.Avatar, request.AvatarUrl);
            work.Elements.Nickname.text = request.Nickname;
        }

        // 隐藏最后一个请求的底部分隔线
        FriendRequestItemUI[] items = this.Elements.RequestGrid.transform.GetComponentsInChildren<FriendRequestItemUI>(); // Reload items after instantiate.
        if (items.Length > 0)
        {
            items[items.Length - 1].SetSeparatorVisible(false);
        }

        // 在 Grid 停止渲染请求后添加占位符
        if (requests != null && requests.Count > 0)
        {
            AddPlaceholders(requests.Count);
        }

        // Asks UIGrid to lay its children out again, since rows were destroyed and added.
        this.Elements.RequestGrid.repositionNow = true;
        Logger.Log(string.Format("Friend, Requests UI: Requests rendering ended."));
    }

    /// <summary>
    /// 向列表中删掉一个请求
    /// </summary>
    private void RemoveFriendRequestItem(Request req)
    {
        FriendRequestItemUI[] items = this.Elements.RequestGrid.transform.GetComponentsInChildren<FriendRequestItemUI>();
        Logger.Log(string.Format("Friend, Requests UI, Remove: Finding Uin {0} from {1} items.", req.Uin, items.Length));
        for (int i = 0; i < items.Length; i++)
        {
            Logger.Log(
                string.Format(
                    "Friend, Requests UI, Remove: Uin of #{0} is {1}",
                    i,
                    (items[i].Uin.HasValue ? items[i].Uin.Value.ToString() : "NaN")
                )
            );
            // Only the first row with a matching uin is destroyed; rows without a uin never match,
            // and a uin not on screen leaves the grid untouched.
            if (items[i].Uin.HasValue && items[i].Uin.Value == req.Uin)
            {
                Logger.Log(string.Format("Friend, Requests UI, Remove: Removing {0}th item.", i));
                GameObject.DestroyImmediate(items[i].gameObject);
                this.Elements.RequestGrid.repositionNow = true;
                break;
            }
        }

    }

    /// <summary>
    /// 根据请求列表的内容显示/隐藏空列表提示
    /// </summary>
    private void ShowOrHideNoItemIndicator()
    {
        // Uses the box count, not the grid's children, so placeholder rows do not count. The
        // empty-list text depends on EnableRequest.Value, which is always false for guests.
        if (this.Manager.Requests.Count == 0)
        {
            NGUITools.SetActive(this.Elements.NoItemTip, true);
            if (this.Manager.EnableRequest.Value)
            {
                this.Elements.NoItemPromptText.text = "您还没有好友申请哦\n队友牌技不错，您也可以加TA为好友哦！";
            }
            else
            {
                this.Elements.NoItemPromptText.text = "您关闭了好友申请，不能接受别人的好友申请了\n独乐乐不如众乐乐，快去设置中开启好友申请吧！";
            }

            NGUITools.SetActive(this.Elements.HasItemTip, false);
        }
        else
        {
            NGUITools.SetActive(this.Elements.NoItemTip, false);
            NGUITools.SetActive(this.Elements.HasItemTip, true);
        }
    }

    private void AddPlaceholders(int actualItems) { // 如果你遇到占位符不出现的问题: Unity 5.3 的 NGUI 的 UITable 在将 UIWidget 的 keepWithinPanel 选项设为 true 后就无法自适应大小了
        // Example: actualItems 1 gives 4 - 1 = 3 placeholders, 4 gives 0, and 7 gives 0 because of
        // the guard.
        int placeholders = (actualItems > 4 ? 0 : 4 - actualItems);
        for (int i = 0; i < placeholders; i++)
        {
            GameObject prefabs = (Resources.Load("Prefabs/FriendRequestItem") as GameObject);
            GameObject go = NGUITools.AddChild(this.Elements.RequestGrid.gameObject, prefabs);
            FriendRequestItemUI item = go.GetComponent<FriendRequestItemUI>();
            item.SetAsPlaceholder(true); // Only show placeholder if not enough real one to make it feel compact.
        }
    }

    #region 响应交互事件
    private void Awake()
    {
        // Taken in Awake so Start and the handlers share one reference.
        this.Manager = FriendManager.Instance;
    }

    private void Start()
    {
        if (Manager != null)
        {
            // Draws what the box already holds before subscribing, so later events only carry
            // changes.
            InitialRender();

            // Event Handler
            this.Manager.Requests.OnRefresh += RenderFriendRequestList;
            this.Manager.Requests.OnRemove += RemoveFriendRequestItem;
            this.Manager.Requests.OnAnyModification += ShowOrHideNoItemIndicator;
        }
    }

    private void OnDestroy()
    {
        // Goes back through Instance instead of Manager; once the singleton is destroyed or the
        // application is quitting, Instance is null and unsubscribing is skipped.
        if (FriendManager.Instance != null && FriendManager.Instance.Requests != null)
        {
            FriendManager.Instance.Requests.OnRefresh -= RenderFriendRequestList;
            FriendManager.Instance.Requests.OnRemove -= RemoveFriendRequestItem;
            FriendManager.Instance.Requests.OnAnyModification -= ShowOrHideNoItemIndicator;
        }
    }
    #endregion

    /// <summary>
    /// 关闭这一页
    /// </summary>
    public void Close()
    {
        // DestroyImmediate removes the panel at once, which also runs OnDestroy and detaches the
        // request box handlers.
        GameObject.DestroyImmediate(gameObject);
    }

    /// <summary>
    /// 关闭当前场景中已实例化的同类对象（如果有）
    /// </summary>
    public static void CloseExistingInstance()
    {
        // Only the one object FindObjectOfType returns is closed.
        FriendRequestsUI friendsUI = GameObject.FindObjectOfType<FriendRequestsUI>();
        if (friendsUI != null)
        {
            friendsUI.Close();
        }
    }

    /// <summary>
    /// 用来指定界面上的控件。
    /// 要点：
    /// 1. 修改了成员结构后，余下的工作都可以在编辑器下完成...
    /// </summary>
    [Serializable]
    public class UIElements
    {
        [Header("指定容纳好友请求列表的 UIGrid 对象.")]
        public UIGrid RequestGrid;
        [Header("指定请求列表为空时的指示元素.")]
        public GameObject NoItemTip;
        [Header("指定请求列表为空时的提示文本.")]
        public UILabel NoItemPromptText;
        [Header("指定请求列表不为空时的指示元素.")]
        public GameObject HasItemTip;

        [Header("指定背景遮罩.")]
        public UIWidget Mask;
    }
}
