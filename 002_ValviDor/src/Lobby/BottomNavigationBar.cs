/*
 * Fades the bottom bar in and out with its TweenAlpha and lays out the More bubble menu.
 * ToggleMoreOptionsButtons activates each entry whose condition holds and places it in the next
 * slot. It then sizes the bubble background to fit the number of entries placed.
 */
using UnityEngine;
using Logic;
using ValviDor.Exchange;

namespace Lobby
{
    /// <summary>
    /// 底部导航栏，负责显示隐藏和“更多”按钮的气泡菜单
    /// </summary>
    public class BottomNavigationBar : MonoBehaviour
    {
        #region 气泡背景的宽度和按钮的相关计算参数
        /// <summary>
        /// Entry x is 35 + 100 × slot at y 11, and the bubble width is 30 + 100 × count. For
        /// example, showing Setting and Exchange puts them at 35 and 135 and makes the width 230.
        /// </summary>
        const int MOREOPTIONS_BG_WIDTH_BASIC = 30; // 气泡背景基础宽度
        const int MOREOPTIONS_BG_WIDTH_INCREMENTS = 100;
        const int MOREOPTIONS_ENTRIES_INITIAL_X = 35;
        const int MOREOPTIONS_ENTRIES_INITIAL_Y = 11;
        #endregion

        ///<summary>
        /// “更多”按钮的气泡
        /// </summary>
        [Header("“更多”按钮的气泡")]
        public ElementsForMoreOptions MoreOptions;

        private UIWidget widget;
        private TweenAlpha tween;

        private void Awake()
        {
            this.widget = this.gameObject.GetComponent<UIWidget>();
            this.tween = this.gameObject.GetComponent<TweenAlpha>();
        }

        /// <summary>
        /// 显示
        /// </summary>
        public void Show()
        {
            // The exact comparison means a call made while a fade is running, with alpha between 0
            // and 1, is ignored.
            if (this.widget.alpha == 0f)
            {
                this.tween.from = 0f;
                this.tween.to = 1f;
                this.tween.ResetToBeginning();
                this.tween.PlayForward();
            }
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public void Hide()
        {
            // Mirrors Show: it fades out only from full opacity, so a call during a fade is
            // ignored.
            if (this.widget.alpha == 1f)
            {
                this.tween.from = 1f;
                this.tween.to = 0f;
                this.tween.ResetToBeginning();
                this.tween.PlayForward();
            }
        }

        /// <summary>
        /// 点击了“更多”按钮
        /// </summary>
        public void ToggleMoreOptionsButtons()
        {
            // 更多气泡菜单的排放
            int x = 0;
            // Sets the Setting button
            MoreOptions.SettingContainer.gameObject.SetActive(true);
            // Setting always takes the first slot, so x is at least 1 and the background is at
            // least 130 wide.
            MoreOptions.SettingContainer.transform.localPosition = new Vector3(MOREOPTIONS_ENTRIES_INITIAL_X + MOREOPTIONS_BG_WIDTH_INCREMENTS * x, MOREOPTIONS_ENTRIES_INITIAL_Y);
            x++;

            // Sets the Buluo button
            if (Buluo.ShouldDisplay())
            {
                // Uses the same QQ-and-switch rule that Buluo applies to its own object.
                MoreOptions.BuluoContainer.gameObject.SetActive(true);
                MoreOptions.BuluoContainer.transform.localPosition = new Vector3(MOREOPTIONS_ENTRIES_INITIAL_X + MOREOPTIONS_BG_WIDTH_INCREMENTS * x, MOREOPTIONS_ENTRIES_INITIAL_Y);
                x++;

            }
            else
            {
                MoreOptions.BuluoContainer.gameObject.SetActive(false);
            }

            // Sets the Exchange button
            if (Available.Is())
            {
                MoreOptions.ExchangeContainer.gameObject.SetActive(true);
                // Exchange takes a slot only when Available.Is() is true; the else path has no
                // branch, so the container's active state is left unchanged.
                MoreOptions.ExchangeContainer.transform.localPosition = new Vector3(MOREOPTIONS_ENTRIES_INITIAL_X + MOREOPTIONS_BG_WIDTH_INCREMENTS * x, MOREOPTIONS_ENTRIES_INITIAL_Y);
                x++;
            }

            // Sets the Service button
            IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
            // The config is read on every call, so a change to the service switch takes effect the
            // next time the menu is laid out.
            if (config.XuanchangService.Enabled)
            {
                MoreOptions.ServiceContainer.gameObject.SetActive(true);
                MoreOptions.ServiceContainer.transform.localPosition = new Vector3(MOREOPTIONS_ENTRIES_INITIAL_X + MOREOPTIONS_BG_WIDTH_INCREMENTS * x, MOREOPTIONS_ENTRIES_INITIAL_Y);
                // x now equals the number of entries shown, which the background width below
                // depends on.
                x++;
            }
            else
            {
                MoreOptions.ServiceContainer.gameObject.SetActive(false);
            }

            //气泡背景宽度变更。
            MoreOptions.Background.width = MOREOPTIONS_BG_WIDTH_BASIC + MOREOPTIONS_BG_WIDTH_INCREMENTS * x;
        }

        /// <summary>
        /// Serializable so the Inspector can assign these widgets through the MoreOptions field.
        /// </summary>
        [System.Serializable]
        public class ElementsForMoreOptions
        {
            /// <summary>
            /// 气泡背景
            /// </summary>
            [Header("气泡背景")]
            public UISprite Background;

            /// <summary>
            /// 【设置】按钮
            /// </summary>
            [Header("【设置】按钮")]
            public UIWidget SettingContainer;

            /// <summary>
            /// 【部落】按钮
            /// </summary>
            [Header("【部落】按钮")]
            public UIWidget BuluoContainer;

            /// <summary>
            /// 【兑换】按钮
            /// </summary>
            [Header("【兑换】按钮")]
            public UIWidget ExchangeContainer;

            /// <summary>
            /// 【客服】按钮
            /// </summary>
            [Header("【客服】按钮")]
            public UIWidget ServiceContainer;
        }
    }
}
