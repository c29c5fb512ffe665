/*
 * Shows the player's exchange records one page at a time, up to 30 per page, in a scroll view;
 * pulling down loads the previous page and pulling up loads the next. Start shows a loading tip
 * and requests the first page. Each ReloadData replaces all entries, recomputes the content and
 * overflow heights, and updates the offset, total and first/last page flags that DragStarted and
 * DragRelease read. While dragging, Update fades the top and bottom tips and stops the view 40
 * units beyond either end. After a release past that limit, Reloading holds the view there until
 * the request's finish callback clears it and scrolls back to the top.
 */
using UnityEngine;

using System.Collections.Generic;

namespace ValviDor.Exchange
{
    /// <summary>
    /// 兑换中心兑换记录弹窗
    /// </summary>
    public class ExchangeRecordPopup : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 下拉提示的范围
        /// </summary>
        private const float RELOADTIP_DRAG_LBOUND = 10f, RELOADTIP_DRAG_UBOUND = 40f;
        /// <summary>
        /// 负责兑换记录条目滚动的 UIScrollView + UIPanel 在 Unity 窗体中的高度
        /// </summary>
        private const float SCROLLVIEW_HEIGHT = 400f;
        /// <summary>
        /// 每栏兑换记录条目高度
        /// </summary>
        private const float ENTRY_HEIGHT = 60f;
        /// <summary>
        /// 每次重载数据量
        /// </summary>
        private const int ENTRIES_PER_PAGE = 30;

        /// <summary>
        /// 负责兑换记录条目滚动的 UIScrollView + UIPanel 的 GameObject
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("负责兑换记录条目滚动的 UIScrollView + UIPanel 的 GameObject")]
        public UnityEngine.GameObject EntriesZoneContainer;
        /// <summary>
        /// 兑换记录条目的UIScrollView
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("兑换记录条目的UIScrollView")]
        public UIScrollView EntriesScrollView;
        /// <summary>
        /// 放置兑换记录条目的UIGrid
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("放置兑换记录条目的UIGrid")]
        public UIGrid EntriesGrid;

        /// <summary>
        /// 居中的错误提示标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("居中的错误提示标签")]
        public UILabel CenteredErrorTipLabel;
        /// <summary>
        /// 顶端的下拉提示标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("顶端的下拉提示标签")]
        public UILabel TopReloadTipLabel;
        /// <summary>
        /// 底端的上拉提示标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("底端的上拉提示标签")]
        public UILabel BottomReloadTipLabel;
        /// <summary>
        /// 没有兑换记录的提示
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("没有兑换记录的提示")]
        public UnityEngine.GameObject CenteredNoRecordTip;

        /// <summary>
        /// Entries currently under the grid; ReloadData destroys all of them before building the
        /// new page.
        /// </summary>
        private List<ExchangeRecordPopupEntry> CachedEntry = new List<ExchangeRecordPopupEntry>(ENTRIES_PER_PAGE);

        private float contentHeight;    // contentHeight 实际上就是指 SCROLLVIEW_HEIGHT 和实际内容总高度中较大的一种
        private float overflowHeight;   // 如果 contentHeight <SCROLLVIEW_HEIGHT，则为 0；否则为 contentHeight - SCROLLVIEW_HEIGHT

        private bool Dragging;          // 是否处于拖动状态
        private enum ReloadingStatus { None, Top, Bottom }
        /// <summary>
        /// Set to Top or Bottom by DragRelease and reset to None in ReloadData's finish callback;
        /// while it is not None and no drag is active, Update pins the scroll view at the matching
        /// pull limit.
        /// </summary>
        private ReloadingStatus Reloading;  // 是否处于重载数据状态

        private int DataStartFrom;          // 当前zoom的起始（含）偏移量
        private int DataTotalCount;         // 总数据量
        private int DisplayingEntriesCount; // 当前展示的条目数量
        private bool IsFirstPage;           // 是否是第一页
        private bool IsLastPage;            // 是否是最后一页

        private void Awake()
        {
            // Dragging is set when a drag starts but cleared only when the view stops moving, so
            // Update's limits keep applying while the view still moves after release.
            EntriesScrollView.onDragStarted += this.DragStarted;
            EntriesScrollView.onStoppedMoving += () => { this.Dragging = false; };
            EntriesScrollView.onDragFinished += this.DragRelease;
        }
        private void Start()
        {
            // The entry zone and the error tip both start hidden; the tip then shows a loading
            // message until the first request finishes.
            this.ToggleAllStylesInacive();
            this.ShowCenteredErrorTip("正在努力加载中…");
            this.ReloadData();
        }

        private void Update()
        {
            // Update treats y at or below -40 as pulled past the top, and y at or above
            // overflowHeight + 40 as pulled past the bottom.
            var currentY = EntriesScrollView.transform.localPosition.y;
            if (Dragging)
            {
                // Beyond -40 the view is moved back to exactly -40, so the pull cannot go further,
                // and the tip is fully opaque.
                if (currentY <= -RELOADTIP_DRAG_UBOUND)
                {
                    TopReloadTipLabel.alpha = 1f;

                    var correctOffset = new Vector3(0f, -RELOADTIP_DRAG_UBOUND - currentY);
                    this.EntriesScrollView.MoveRelative(correctOffset);
                }
                else if (-RELOADTIP_DRAG_UBOUND < currentY && currentY < -RELOADTIP_DRAG_LBOUND)
                {
                    // Between -40 and -10 the alpha fades linearly over the 30-unit span between
                    // the bounds: y = -40 gives 1, y = -25 gives 0.5, and y = -10 gives 0.
                    TopReloadTipLabel.alpha = 1f - (currentY - -RELOADTIP_DRAG_UBOUND) / 30;
                }
                else
                {
                    TopReloadTipLabel.alpha = 0f;
                }

                // The bottom limits are offset by overflowHeight; e.g. with overflowHeight 1400
                // the view stops at 1440, and the tip fades from 1 at 1440 to 0 at 1410.
                if (currentY >= overflowHeight + RELOADTIP_DRAG_UBOUND)
                {
                    BottomReloadTipLabel.alpha = 1f;

                    var correctOffset = new Vector3(0f, overflowHeight + RELOADTIP_DRAG_UBOUND - currentY);
                    this.EntriesScrollView.MoveRelative(correctOffset);
                }
                else if (overflowHeight + RELOADTIP_DRAG_LBOUND < currentY && currentY < overflowHeight + RELOADTIP_DRAG_UBOUND)
                {
                    BottomReloadTipLabel.alpha = 1f - (overflowHeight + RELOADTIP_DRAG_UBOUND - currentY) / 30;
                }
                else
                {
                    BottomReloadTipLabel.alpha = 0f;
                }
            }
            else if (this.Reloading != ReloadingStatus.None)
            {
                // While a reload is pending, the view is held every frame at the limit where it
                // was released, so the loading text in that tip stays in view.
                Vector3 correctOffset;
                if (this.Reloading == ReloadingStatus.Top)
                {
                    correctOffset = new Vector3(0f, -RELOADTIP_DRAG_UBOUND - currentY);
                }
                else
                {
                    correctOffset = new Vector3(0f, overflowHeight + RELOADTIP_DRAG_UBOUND - currentY);
                }
                this.EntriesScrollView.MoveRelative(correctOffset);
            }
            else
            {
                TopReloadTipLabel.alpha = 0f;
                BottomReloadTipLabel.alpha = 0f;
            }
        }
        /// <summary>
        /// 【关闭】按钮事件
        /// </summary>
        public void Close()
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Once a total is known, startFrom is clamped into 0..DataTotalCount-1. Before the first
        /// response the total is 0, so the request is for 30 entries from offset 0.
        /// </summary>
        private void ReloadData(int startFrom = 0)
        {
            // 偏移检查
            if (this.DataTotalCount > 0)
            {
                if (startFrom < 0) startFrom = 0;
                else if (startFrom >= this.DataTotalCount) startFrom = this.DataTotalCount - 1;
            }
            else
            {
                startFrom = 0;
            }

            int loadCount;
            if (this.DataTotalCount > 0)
            {
                // Never asks past the end; e.g. with total 75 and startFrom 60, 60 + 30 exceeds
                // 75, so loadCount is 75 - 60 = 15.
                loadCount = (startFrom + ENTRIES_PER_PAGE <= this.DataTotalCount) ? ENTRIES_PER_PAGE : (this.DataTotalCount - startFrom);
            }
            else
            {
                loadCount = ENTRIES_PER_PAGE;
            }
            Adapter.ItemExchangeGetRecord(startFrom, loadCount,
                // 拿数据成功
                message =>
                {
                    // The popup may be closed while the request is in flight; Unity's destroyed
                    // objects compare equal to null, so each callback stops here in that case.
                    if (this == null || this.gameObject == null) return;   // Maybe closed already

                    for (int i = 0; i < this.CachedEntry.Count; i++)
                    {
                        UnityEngine.Object.Destroy(this.CachedEntry[i].gameObject);
                    }
                    this.CachedEntry.Clear();

                    // A total of zero hides the entry zone and shows the no-record tip instead of
                    // building entries.
                    if (message.nTotalRecordNum > 0)
                    {
                        this.CenteredNoRecordTip.SetActive(false);
                        this.ShowEntriesZone();
                        for (int i = 0; i < message.nRecordNum; i++)
                        {
                            var prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Lobby/Exchange/ExchangeRecordPopupEntry");
                            var prefabChild = NGUITools.AddChild(this.EntriesGrid.gameObject, prefab);
                            var entry = prefabChild.GetComponent<ExchangeRecordPopupEntry>();
                            entry.SetData(message.astExchangeRecord[i]);
                            // Entries are stacked 60 units apart from y = 0 downward, and only the
                            // first one loses its separator line.
                            if (i == 0) entry.DestroyLine();
                            entry.transform.localPosition = new Vector3(0, -ENTRY_HEIGHT * i);
                            this.CachedEntry.Add(entry);
                        }
                        // Example: 30 records give 1800, so contentHeight is 1800 and
                        // overflowHeight is 1400; 5 records give 300, so contentHeight is the 400
                        // view height and overflowHeight is 0.
                        float tmpHeight = ENTRY_HEIGHT * message.nRecordNum;
                        this.contentHeight = (tmpHeight > SCROLLVIEW_HEIGHT) ? tmpHeight : SCROLLVIEW_HEIGHT;
                        this.overflowHeight = this.contentHeight - SCROLLVIEW_HEIGHT;
                    }
                    else
                    {
                        this.HideEntriesZone();
                        this.CenteredNoRecordTip.SetActive(true);
                    }

                    this.DisplayingEntriesCount = message.nRecordNum;
                    this.DataStartFrom = startFrom;
                    this.DataTotalCount = message.nTotalRecordNum;
                    this.IsFirstPage = this.DataStartFrom == 0;
                    // Compares the loadCount computed before the request with the total just
                    // received; e.g. a first load that reports 10 records gives 0 + 30 >= 10, so
                    // it is the last page.
                    this.IsLastPage = startFrom + loadCount >= this.DataTotalCount;
                },
                // 拿数据失败
                (errNo, errMsg) =>
                {
                    if (this == null || this.gameObject == null) return;   // Maybe closed already

                    // A null error number is shown as a timeout; otherwise the number and message
                    // are shown. The centered tip stands in for the list only when no entries are
                    // currently displayed.
                    var tip = errNo == null ? "网络超时，请稍后再试" : string.Format("发生错误，请稍后再试\n（{0} {1}）", errNo.Value, errMsg);
                    Alert.ShowAlert(tip, () => { /* Nothing needed to do here */ }, null, AlertType.NORMAL);
                    if (this.DisplayingEntriesCount == 0) this.ShowCenteredErrorTip(tip);
                },
                // 结束
                () =>
                {
                    if (this == null || this.gameObject == null) return;   // Maybe closed already

                    // Clears the reload state so Update stops pinning the view. When entries are
                    // displayed, it also re-enables the scroll view that DragRelease turned off
                    // and moves the content back to y = 0, so the new page starts at its top.
                    this.Reloading = ReloadingStatus.None;
                    this.HideCenteredErrorTip();
                    if (this.DisplayingEntriesCount > 0)
                    {
                        this.EntriesGrid.repositionNow = true;
                        this.EntriesScrollView.enabled = true;
                        var currentY = EntriesScrollView.transform.localPosition.y;
                        var goBackOffset = new Vector3(0, -currentY);
                        this.EntriesScrollView.MoveRelative(goBackOffset);
                    }
                }
            );
        }

        private void ToggleAllStylesInacive()
        {
            // 全部不可见
            this.EntriesZoneContainer.SetActive(false);
            this.CenteredErrorTipLabel.gameObject.SetActive(false);
        }
        private void ShowEntriesZone()
        {
            this.EntriesZoneContainer.SetActive(true);
        }
        private void HideEntriesZone()
        {
            this.EntriesZoneContainer.SetActive(false);
        }
        private void ShowCenteredErrorTip(string errMsg)
        {
            this.CenteredErrorTipLabel.gameObject.SetActive(true);
            this.CenteredErrorTipLabel.text = errMsg;
        }
        private void HideCenteredErrorTip()
        {
            this.CenteredErrorTipLabel.gameObject.SetActive(false);
        }

        private void DragStarted()
        {
            this.Dragging = true;
            // The tip texts are chosen when a drag begins, from the current page's flags.
            this.TopReloadTipLabel.text = (this.IsFirstPage) ? "已经是第一页啦" : "下拉获取更多";
            this.BottomReloadTipLabel.text = (this.IsLastPage) ? "已经是最后一页啦" : "上拉获取更多";
        }
        private void DragRelease()
        {
            var currentY = EntriesScrollView.transform.localPosition.y;
            // A release starts a reload only at or past a pull limit, and only when that direction
            // has another page. The spring is disabled and the scroll view turned off, so only
            // Update positions the view until the finish callback runs.
            if (!this.IsFirstPage && currentY <= -RELOADTIP_DRAG_UBOUND)
            {
                this.EntriesScrollView.DisableSpring();
                this.EntriesScrollView.enabled = false;
                this.TopReloadTipLabel.text = "正在加载中，请稍候...";
                this.Reloading = ReloadingStatus.Top;
                // Pulling down asks for the offset 30 lower; ReloadData turns a negative result
                // into 0.
                this.ReloadData(this.DataStartFrom - ENTRIES_PER_PAGE);
            }
            else if (!this.IsLastPage && currentY >= overflowHeight + RELOADTIP_DRAG_UBOUND)
            {
                this.EntriesScrollView.DisableSpring();
                this.EntriesScrollView.enabled = false;
                this.BottomReloadTipLabel.text = "正在加载中，请稍候...";
                this.Reloading = ReloadingStatus.Bottom;
                this.ReloadData(this.DataStartFrom + ENTRIES_PER_PAGE);
            }
        }
    }
}
