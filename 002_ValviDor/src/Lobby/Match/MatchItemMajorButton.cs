/*
 * Drives the main action button on one match list entry. It reads the match type and data from the
 * parent MatchItemObject, then picks a background, a text colour and which text rows are visible,
 * and records the action a click should run. Awake caches the parent and hides the button, so
 * nothing shows until Refresh is called. Refresh sends Olympic matches through Olympic_Refresh,
 * which maps the live Volatile status and the joined flag to a look and an action. It sends
 * Challenge matches through Challenge_Refresh and anything else to Hide. OnClick acts only on the
 * stored Action.
 */
using System;
using Lobby.Match;
using Olympic;
using UnityEngine;
#pragma warning disable 0649
using Constants.API.Errno;
using Lobby;

namespace Lobby.Match
{
    /// <summary>
    /// 奥赛报名按钮。
    ///     - 描述文字当前仅为固定字符串。
    /// </summary>
    public class MatchItemMajorButton : MonoBehaviour
    {

        /// <summary>
        /// Root object of the clickable background. Hide turns it off, and Helpers.SetStatus swaps
        /// its sprite and switches its UIButton on or off.
        /// </summary>
        public UISprite ButtonBackground;
        /// <summary>
        /// 按钮的行为。
        /// </summary>
        enum ClickAction
        {
            No,
            ChallengeEnterGame,  // 仅原“比赛马上开始”
            OlympicSignup,
            OlympicEnter,
        }
        
        [HeaderAttribute("指定按钮图文中 “仅有文字且居中” 的一行内容")]
        public UIElements.TextOnly TextCenter;
        [HeaderAttribute("指定按钮图文中 “仅有文字且在顶端” 的一行内容")]
        [SerializeField] public UIElements.TextOnly TextTop;
        [HeaderAttribute("指定按钮图文中 “下方图标+报名费描述条” 的一行内容")]
        [SerializeField] public UIElements.DescriptionFeeIcon DescriptionFeeIcon;
        [HeaderAttribute("指定按钮图文中 “下方单行文字描述条” 的一行内容")]
        [SerializeField] public UIElements.DescriptionTextOnly DescriptionTextOnly;

        /// <summary>
        /// Written by the refresh paths and by Hide, and read only by OnClick. No makes a click do
        /// nothing, which is the state right after Awake.
        /// </summary>
        ClickAction Action;

        // 其字段在 Awake 中填充
        MatchItemObject parent;

        const string LOG_PREFIX = "Match item, button: ";
        
        void Awake()
        {
            // GetComponentInParent searches this object first, then its ancestors. Every later
            // method reads the type, item, ID and bean limits from this reference.
            parent = GetComponentInParent<MatchItemObject>();
            Hide();
        }

        /// <summary>
        /// 更新一次主按钮
        /// </summary>
        public void Refresh()
        {
            // Dispatches on match type. Any type other than Olympic or Challenge hides the button
            // and clears its action.
            if (parent.type == MatchType.Olympic)
            {
                Olympic_Refresh();
            }
            else if (parent.type == MatchType.Challenge)
            {
                Challenge_Refresh();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// [内部操作] 奥赛相关的刷新过程
        /// </summary>
        void Olympic_Refresh()
        {
            if (parent == null || parent.item == null)
            {
                // Returns without touching the button, so it keeps whatever look and action the
                // previous refresh gave it.
                Logger.Log(LOG_PREFIX + "parent or it's id is null");
                return;
            }
                
            // Live state for the series (status, joined flag, fee) is looked up by the item's
            // SeriesId. A null result hides the button instead of styling it.
            Volatile v = VolatileProvider.Get(parent.item.SeriesId.Value);
            if (v != null)
            {
                // 按状态设置按钮
                NGUITools.SetActive(ButtonBackground.gameObject, true);
                // All four text rows are switched off first, so each status case below only has to
                // turn on the rows it needs.
                NGUITools.SetActive(TextCenter.Whole, false);
                NGUITools.SetActive(TextTop.Whole, false);
                NGUITools.SetActive(DescriptionFeeIcon.Whole, false);
                NGUITools.SetActive(DescriptionTextOnly.Whole, false);
                switch (v.Status)
                {

                    // Init and NotStarted are shown the same way: grey, disabled and with no click
                    // action.
                    case Status.Init:
                        Helpers.SetStatus(this, Helpers.Status.Disabled);
                        NGUITools.SetActive(TextCenter.Whole, true);
                        TextCenter.Label.text = "即将开启";
                        Action = ClickAction.No;
                        break;

                    case Status.NotStarted:
                        Helpers.SetStatus(this, Helpers.Status.Disabled);
                        NGUITools.SetActive(TextCenter.Whole, true);
                        TextCenter.Label.text = "即将开启";
                        Action = ClickAction.No;
                        break;

                    // During signup, a user who has not joined gets the green fee and signup look.
                    // A user who has joined gets a yellow waiting label with no action until entry
                    // opens.
                    case Status.OpenForSignup:
                        if (v.Joined == false)
                        {
                            Helpers.SetStatus(this, Helpers.Status.Green);
                            Helpers.SetSignupAppearance(this, v);
                            Action = ClickAction.OlympicSignup;
                        }
                        else
                        {
                            Helpers.SetStatus(this, Helpers.Status.Yellow);
                            NGUITools.SetActive(TextCenter.Whole, true);
                            TextCenter.Label.text = "等待进入";
                            Action = ClickAction.No;
                        }
                        break;

                    // Once entry opens, joined users get the blue enter button, and users who have
                    // not joined can still sign up.
                    case Status.OpenForEnter:
                        if (v.Joined)
                        {
                            Helpers.SetStatus(this, Helpers.Status.Blue);
                            NGUITools.SetActive(TextCenter.Whole, true);
                            TextCenter.Label.text = "进入比赛";
                            Action = ClickAction.OlympicEnter;
                        }
                        else
                        {
                            // 尚未报名用户仍可报名
                            Helpers.SetStatus(this, Helpers.Status.Green);
                            Helpers.SetSignupAppearance(this, v);
                            Action = ClickAction.OlympicSignup;
                        }
                        break;

                    case Status.Running:
                        Helpers.SetStatus(this, Helpers.Status.Yellow);
                        NGUITools.SetActive(TextCenter.Whole, true);
                        TextCenter.Label.text = "正在进行";
                        Action = ClickAction.No;
                        break;

                    case Status.End:
                        Helpers.SetStatus(this, Helpers.Status.Disabled);
                        NGUITools.SetActive(TextCenter.Whole, true);
                        TextCenter.Label.text = "已经结束";
                        Action = ClickAction.No;
                        break;

                    // Any status value not handled above throws.
                    default:
                        throw new System.InvalidOperationException();
                }
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// [内部操作] 比赛模块相关的刷新过程
        /// </summary>
        void Challenge_Refresh()
        {
            // Challenge matches use no live status. The button is always green with a sign-up
            // label and runs ChallengeEnterGame on click. TextCenter is cleared along with the
            // other rows and then switched back on.
            NGUITools.SetActive(ButtonBackground.gameObject, true);
            Helpers.SetStatus(this, Helpers.Status.Green);
            NGUITools.SetActive(TextCenter.Whole, false);
            NGUITools.SetActive(TextTop.Whole, false);
            NGUITools.SetActive(DescriptionFeeIcon.Whole, false);
            NGUITools.SetActive(DescriptionTextOnly.Whole, false);
            NGUITools.SetActive(TextCenter.Whole, true);
            TextCenter.Label.text = "马上报名";
            Action = ClickAction.ChallengeEnterGame;
        }

        /// <summary>
        /// 隐藏。
        /// </summary>
        void Hide()
        {
            // Only the background is switched off; the text rows are not touched here.
            NGUITools.SetActive(ButtonBackground.gameObject, false);
            Action = ClickAction.No;
        }

        public void OnClick()
        {
            // For Olympic actions, each click creates a new child object carrying an OlympicEnter
            // or OlympicSignup component and hands it the parent's match item. The Challenge
            // action runs inline.
            switch (Action)
            {
                case ClickAction.No:
                    break;

                case ClickAction.ChallengeEnterGame:
                    ChallengeEnterGame();
                    break;

                case ClickAction.OlympicEnter:
                    {
                        OlympicEnter logic = NGUITools.AddChild<OlympicEnter>(gameObject);
                        logic.Invoke(parent.item, null);
                    }
                    break;

                case ClickAction.OlympicSignup:
                    {
                        OlympicSignup logic = NGUITools.AddChild<OlympicSignup>(gameObject);
                        logic.Invoke(parent.item);
                    }
                    break;

                default:
                    throw new System.InvalidOperationException();
            }
        }

        /// <summary>
        /// 根据id马上进入比赛
        /// </summary>
        void ChallengeEnterGame()
        {
            // A Challenge entry needs an ID; without one this throws instead of entering.
            if (parent.ID.HasValue == false)
            {
                throw new System.InvalidOperationException("id is null");
            }

            // A negative minBean turns the lower limit off, and a null coin balance also skips the
            // check. Example: with minBean 1000 and a balance of 500, the alert appears and entry
            // stops. Its first callback opens the store and its second opens the timed bean
            // request.
            if (parent.minBean>=0)
            {
                var minBeanBalance = LocalStorage.Coin;
                if (minBeanBalance != null&&minBeanBalance.Value < parent.minBean)
                {
                    Alert.ShowAlert("您的豆子太少啦，去商城买点吧！",
                        () => { StoreNew.ShowStore(0); },
                        () => { RequestBean.ShowRequestBeanTimeLimit(); },
                        AlertType.NORMAL);
                    return;
                }
            }          

            // The upper limit follows the same rule. Example: with maxBean 5000 and a balance of
            // 6000, a plain alert appears and the method returns. A negative maxBean allows any
            // balance.
            if (parent.maxBean>=0)
            {
                var maxBeanBalance = LocalStorage.Coin;
                if (maxBeanBalance != null && maxBeanBalance.Value > parent.maxBean)
                {
                    Alert.ShowAlert("您的豆子太多啦，欢迎您参加其他比赛！",
                        () => { },null,AlertType.NORMAL);
                    return;
                }
            }

            // Reached only when both limits pass. Enters the room by ID as a challenge match and
            // shows a loading message.
            QuickEnterGame.Enter(parent.ID.Value, "正在进入比赛，请稍候…", ROOM_TYPE.CHALLENGE_MATCH);
        }
        
        /// <summary>
        /// 界面元素。
        /// </summary>
        public class UIElements
        {
            /// <summary>
            /// Serializable so that each row group can be wired in the Inspector through the fields
            /// above. Whole is the row's root object, which the refresh code turns on and off.
            /// </summary>
            [System.Serializable]
            public class TextOnly
            {
                public GameObject Whole;
                public UILabel Label;
            }

            [System.Serializable]
            public class DescriptionFeeIcon
            {
                public GameObject Whole;
                public UILabel Amount;
                public UISprite Icon;
            }

            [System.Serializable]
            public class DescriptionTextOnly
            {
                public GameObject Whole;
                public UILabel Label;
            }
        }

        /// <summary>
        /// 其它辅助方法。
        /// </summary>
        static class Helpers
        {

            /// <summary>
            /// Sprite names for each background state and for the two fee icons.
            /// </summary>
            const string SPRITE_BUTTON_BG_DISABLE = "list_unavailable";
            const string SPRITE_BUTTON_BG_ENTER = "list_enter";
            const string SPRITE_BUTTON_BG_SIGNUP = "list_signup";
            const string SPRITE_BUTTON_BG_TIP = "list_tip";
            const string SPRITE_BUTTON_ICON_BEAN = "button_icon_bean";
            const string SPRITE_BUTTON_ICON_DIAMOND = "button_icon_diamond";

            /// <summary>
            /// 设置成某种状态，不依赖于其父状态的场合。
            /// </summary>
            public static void SetStatus(MatchItemMajorButton context, Status status)
            {
                // status here is Helpers.Status, the button's visual state, not the match Status
                // used in Olympic_Refresh. Both the sprite and the UIButton are read from the
                // ButtonBackground object.
                var sprite = context.ButtonBackground.gameObject.GetComponent<UISprite>();
                var button = context.ButtonBackground.gameObject.GetComponent<UIButton>();

                switch (status)
                {
                    case Status.Disabled:
                        sprite.spriteName = SPRITE_BUTTON_BG_DISABLE;
                        // normalSprite is copied from the new sprite so that the UIButton shows
                        // this background in its normal state.
                        button.normalSprite = sprite.spriteName;                        
                        // Each state also tints the TextCenter label's effect colour, given as
                        // 0–255 RGB values divided by 255. Other labels keep their colour.
                        context.TextCenter.Label.effectColor = new Color(119 / 255f, 119 / 255f, 119 / 255f);
                        // Disabled and Yellow turn the UIButton component off, while Green and
                        // Blue turn it on. The stored Action still decides what OnClick does.
                        button.enabled = false;
                        break;

                    case Status.Yellow:
                        sprite.spriteName = SPRITE_BUTTON_BG_TIP;
                        button.normalSprite = sprite.spriteName;
                        context.TextCenter.Label.effectColor = new Color(171 / 255f, 124 / 255f, 50 / 255f);
                        button.enabled = false;
                        break;
                    
                    case Status.Blue:
                        sprite.spriteName = SPRITE_BUTTON_BG_ENTER;
                        button.normalSprite = sprite.spriteName;
                        context.TextCenter.Label.effectColor = new Color(2 / 255f, 133 / 255f, 161 / 255f);
                        button.enabled = true;
                        break;

                    case Status.Green:
                        sprite.spriteName = SPRITE_BUTTON_BG_SIGNUP;
                        button.normalSprite = sprite.spriteName;
                        context.TextCenter.Label.effectColor = new Color(74/255f, 156/255f, 23/255f);
                        button.enabled = true;
                        break;

                    default:
                        throw new System.InvalidOperationException();
                }
            }

            /// <summary>
            /// 比赛按钮状态在已报名和未报名状态下的显示。
            /// </summary>
            public static void SetSignupAppearance(MatchItemMajorButton context, Volatile v)
            {
                NGUITools.SetActive(context.TextCenter.Whole, false);
                NGUITools.SetActive(context.TextTop.Whole, false);
                NGUITools.SetActive(context.DescriptionFeeIcon.Whole, false);
                NGUITools.SetActive(context.DescriptionTextOnly.Whole, false);
                // Count of the fee's ticket item that the player holds in the bag.
                int ticketCount = MyBag.Data.Get(v.Fee.TicketID).Count;
                // The ticket row appears when the fee asks for tickets and the player has enough,
                // or when tickets are the only price. Example: TicketNum 2, one ticket held and
                // BeanNum 100 falls through to the else branch.
                if ((v.Fee.TicketNum > 0 && ticketCount >= v.Fee.TicketNum) || (v.Fee.TicketNum > 0 && v.Fee.BeanNum == 0 && v.Fee.DiamondNum == 0))
                {
                    NGUITools.SetActive(context.TextTop.Whole, true);
                    NGUITools.SetActive(context.DescriptionTextOnly.Whole, true);
                    // [FFEC16] and [-] are NGUI colour markup around each number.
                    context.DescriptionTextOnly.Label.text = string.Format("门票×[FFEC16]{0}[-]",v.Fee.TicketNum);
                    context.DescriptionTextOnly.Label.text += string.Format(", 您有[FFEC16]{0}[-]张",ticketCount);
                    // 文本类似：门票×2, 您有2张
                }
                else
                {
                    // Otherwise the price is beans, or diamonds if there is no bean price,
                    // multiplied by TicketNum when that is positive. Example: BeanNum 100 and
                    // TicketNum 2 give 200 beans. BeanNum 0, DiamondNum 5 and TicketNum 0 give 5
                    // diamonds. No bean or diamond price gives 0.
                    int amount;
                    if (v.Fee.BeanNum > 0)
                    {
                        amount = v.Fee.BeanNum;
                        if (v.Fee.TicketNum > 0)
                        {
                            amount *= v.Fee.TicketNum;
                        }
                    }
                    else if (v.Fee.DiamondNum > 0)
                    {
                        amount = v.Fee.DiamondNum;
                        if (v.Fee.TicketNum > 0)
                        {
                            amount *= v.Fee.TicketNum;
                        }
                    }
                    else
                    {
                        amount = 0;
                    }

                    // A positive amount shows the top row with the fee icon and number; the icon
                    // follows the same beans-first rule as amount. An amount of zero shows a
                    // centred free-signup label.
                    if (amount > 0)
                    {
                        NGUITools.SetActive(context.TextTop.Whole, true);
                        NGUITools.SetActive(context.DescriptionFeeIcon.Whole, true);
                        context.DescriptionFeeIcon.Icon.spriteName = v.Fee.BeanNum > 0 ? SPRITE_BUTTON_ICON_BEAN : SPRITE_BUTTON_ICON_DIAMOND;
                        context.DescriptionFeeIcon.Amount.text = amount.ToString();
                    }
                    else
                    {
                        NGUITools.SetActive(context.TextCenter.Whole, true);
                        context.TextCenter.Label.text = "免费报名";
                    }
                }
            }

            /// <summary>
            /// Visual state of the button background, separate from the match's own status.
            /// </summary>
            public enum Status
            {
                Disabled,
                Green,  // 即可报名，不依赖其它状态
                Blue,   // 可进入，依赖于“已报名”，不依赖于时间
                Yellow  // 状态条
            }
        }

    }

}
