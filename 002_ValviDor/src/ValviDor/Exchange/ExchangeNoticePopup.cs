/*
 * Shows the exchange notice popup's text and tracks which accounts have already seen it. Awake
 * prefers the configured notice text with its blank lines removed, and falls back to whatever the
 * label already holds. The label stays transparent until an optional spacing adjustment finishes.
 * The nested ShowOnFirstLaunch helper keeps a JSON array of account uins in PlayerPrefs: Is
 * answers whether a uin is absent from that array, and Touch appends one.
 */
using UnityEngine;

using MiniJSON;
using System.IO;

namespace ValviDor.Exchange
{
    /// <summary>
    /// 兑换中心公告弹窗
    /// </summary>
    public class ExchangeNoticePopup : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 公告内容的标签
        /// <para/><remarks>Inspector</remarks>
        /// </summary>
        [UnityEngine.Header("公告内容的标签")]
        public UILabel ContentLabel;

        private void Awake()
        {
            // 尝试从配置文件中取值
            string content = null;
            try
            {
                // Any failure in this config chain is swallowed, and text that is empty after
                // DeleteEmptyLines counts as missing; in both cases the label keeps its original
                // text.
                var notice = ConfigProvider.Instance.GetConfig<StoreConfig>().Exchange.Notice;
                if (notice != null && notice.NoticeText != null && notice.NoticeText.Text != null)
                {
                    content = DeleteEmptyLines(notice.NoticeText.Text);
                    if (content == string.Empty) content = null;
                }
            }
            catch (System.Exception) { /* Nothing needed to do here */ }
            // 如果从配置文件中取值失败，则维持原有设置
            if (content == null) content = this.ContentLabel.text;   // 保持原有设置

            // The label is made transparent before the text is set. It becomes visible only when
            // AdjustSpacing calls back, or at once if no LabelAutoSpacing is attached. The
            // callback returns early if the popup is already destroyed, because Unity makes a
            // destroyed object compare equal to null.
            ContentLabel.alpha = 0f;
            ContentLabel.text = content;
            var labelAutoSpacing = this.ContentLabel.GetComponent<LabelAutoSpacing>();
            if (labelAutoSpacing != null) labelAutoSpacing.AdjustSpacing(() =>
                {
                    if (this == null || this.gameObject == null) return;   // Maybe closed already
                    ContentLabel.alpha = 1f;
                });
            else ContentLabel.alpha = 1f;
        }
        /// <summary>
        /// 【关闭】按钮事件
        /// </summary>
        public void Close()
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Trims every line and keeps only the non-empty ones, each followed by a line break; e.g.
        /// " a \n\n b " becomes a, break, b, break. Input that is only whitespace yields an empty
        /// string.
        /// </summary>
        private string DeleteEmptyLines(string text)
        {
            var ret = new System.Text.StringBuilder();

            var reader = new StringReader(text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if(line != string.Empty) ret.AppendLine(line);
            }

            return ret.ToString();
        }

        /// <summary>
        /// 首次启动相关帮助方法
        /// </summary>
        public static class ShowOnFirstLaunch
        {
            private const string PLAYERPREFS_KEY = "mExchange_OnceLaunched";

            /// <summary>
            /// 检查当前账户首次启动的状态
            /// </summary>
            /// <param name="uin">当前账户的uin</param>
            /// <returns>true，当前账户首次启动。false，当前账户非首次启动</returns>
            public static bool Is(uint uin)
            {
                try
                {
                    // The default "[]" makes a missing key read as an empty list, so an unseen uin
                    // counts as a first launch. Text that does not parse to a list, or an element
                    // that cannot be unboxed as long, throws, and the catch answers true.
                    var text = UnityEngine.PlayerPrefs.GetString(PLAYERPREFS_KEY, "[]");
                    var json = Json.Deserialize(text) as System.Collections.Generic.List<object>;

                    for (int i = 0; i < json.Count; ++i)
                    {
                        if ((long)json[i] == (long)uin)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                catch (System.Exception) { return true; }
            }
            /// <summary>
            /// 设置当前账户已经成功启动到本地缓存中
            /// </summary>
            /// <param name="uin">当前账户的uin</param>
            public static void Touch(uint uin)
            {
                var text = UnityEngine.PlayerPrefs.GetString(PLAYERPREFS_KEY, "[]");
                var json = Json.Deserialize(text) as System.Collections.Generic.List<object>;

                // Unlike Is, nothing here catches exceptions. A uin already in the list is
                // appended again, and Is still reports false for it.
                json.Add((long)uin);

                text = Json.Serialize(json);
                UnityEngine.PlayerPrefs.SetString(PLAYERPREFS_KEY, text);
            }
        }
    }
}
