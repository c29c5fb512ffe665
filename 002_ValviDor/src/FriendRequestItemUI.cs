/*
 * One row of the friend request list: it holds the requester's uin and widget references, shows or
 * hides its separator and content, and its Accept and Decline handlers forward the uin to the
 * FriendManager singleton.
 */
using System;
using UnityEngine;

/// <summary>
/// 负责展示好友申请列表的每条申请
/// </summary>
public class FriendRequestItemUI : MonoBehaviour
{
    [Header("指定所需的 UI 元素. ")]
    public UIElements Elements;

    [Header("指定本行数据的 Uin.")]
    public uint? Uin;

    /// <summary>
    /// 设置此列表项是否有底部分隔线
    /// </summary>
    public void SetSeparatorVisible(bool visible)
    {
        NGUITools.SetActive(this.Elements.Separator, visible);
    }

    /// <summary>
    /// 设置此列表项是否有占位符（当已获得的列表项数量小于 4 个时填充）
    /// </summary>
    public void SetAsPlaceholder(bool placeholder)
    {
        // A placeholder keeps its GameObject and so its slot in the grid, but hides every widget
        // under Container.
        NGUITools.SetActive(this.Elements.Container, placeholder ? false : true);
    }

    #region 用户交互

    /// <summary>
    /// 同意己方的好友申请的事件方法
    /// </summary>
    public void AcceptAction()
    {
        if (this.Uin.HasValue)
        {
            // FriendManager sends the response only if its request box still holds an entry for
            // this uin.
            FriendManager.Instance.AcceptRequest(Uin.Value);
        }
    }

    /// <summary>
    /// 忽略己方的好友申请的事件方法
    /// </summary>
    public void DeclineAction()
    {
        if (this.Uin.HasValue)
        {
            FriendManager.Instance.DeclineRequest(Uin.Value);
        }
    }
    #endregion

    #region UI Elements
    /// <summary>
    /// 用来指定界面上的控件。
    /// 要点：
    /// 1. 修改了成员结构后，余下的工作都可以在编辑器下完成...
    /// </summary>
    [Serializable]
    public class UIElements
    {
        [Header("指定放置所有控件容器. (这个容器用于方便全局显隐所有控件)")]
        public GameObject Container;
        [Header("指定头像的 UITexture. ")]
        public UITexture Avatar;
        [Header("指定昵称的 UILabel. ")]
        public UILabel Nickname;
        [Header("指定分隔线. ")]
        public GameObject Separator;
    }
    #endregion
}
