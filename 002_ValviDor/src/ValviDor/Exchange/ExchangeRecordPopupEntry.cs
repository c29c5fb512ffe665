/*
 * Fills one row of the exchange record list from a server record: item description, recipient name
 * and date. It also has a separator line, which the list removes from its first row.
 */
using System;
using System.Text;

namespace ValviDor.Exchange
{
    /// <summary>
    /// 兑换记录弹窗的栏位显示
    /// </summary>
    public class ExchangeRecordPopupEntry : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 奖品名称标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("奖品名称标签")]
        public UILabel GetItemNameLabel;
        /// <summary>
        /// 兑奖者标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("兑奖者标签")]
        public UILabel RecipientNameLabel;
        /// <summary>
        /// 领奖日期标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("领奖日期标签")]
        public UILabel DateLabel;
        /// <summary>
        /// 分隔线
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("分隔线")]
        public UISprite Line;

        /// <summary>
        /// 服务端推送的兑奖记录数据
        /// </summary>
        /// <param name="entry">兑奖记录数据</param>
        public void SetData(Adapter.T2UExchangeRecord entry)
        {
            // Both labels are decoded from the record's buffers through TSDKWrapper.GetString.
            this.GetItemNameLabel.text = TSDKWrapper.GetString(entry.szItemDesc, 0);
            this.RecipientNameLabel.text = TSDKWrapper.GetString(entry.szName, 0);

            // dwTime is cast to int before conversion, and only the date part is shown, as
            // year/month/day.
            var time = Helper.TimestampToDateTime((int)entry.dwTime);
            this.DateLabel.text = time.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// 销毁下划线
        /// </summary>
        public void DestroyLine()
        {
            // The checks let the call pass quietly when no Line is assigned or it is already gone.
            if (this.Line != null && this.Line.gameObject != null)
            {
                UnityEngine.Object.Destroy(this.Line.gameObject);
            }
        }
    }
}
