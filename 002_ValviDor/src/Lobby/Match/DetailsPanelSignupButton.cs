/*
 * Drives the signup button in a match details panel from the match type and, for Olympic matches,
 * from state fetched from Olympic.VolatileProvider. Set stores the item and renders once. While an
 * Olympic item is shown, Set keeps UpdateAppearance subscribed to the provider's OnUpdated event,
 * and OnDestroy drops that subscription. UpdateAppearance picks an appearance, a label text and a
 * click action for each state. SetButton turns the appearance into a sprite, a label colour and
 * outline, an offset and the button's enabled flag.
 */
using Config.I18N;
using UnityEngine;
using Config.Match;


namespace Lobby.Match
{
    public class DetailsPanelSignupButton : MonoBehaviour
    {
        /// <summary>
        /// 显示风格：
        /// 
        /// </summary>
        private enum ButtonAppearance
        {
            Gray, // 置灰
            LightYellow, // 浅黄色
            Green, // 绿色，表示立即报名
            Blue, // 蓝色，表示可以参加比赛
            Yellow, // 黄色
        }

        /// <summary>
        /// Recorded by UpdateAppearance next to each appearance; every state that disables the
        /// button records No.
        /// </summary>
        private enum ClickAction
        {
            No, // 可能是置灰的，或者不处理点击，或者按钮是残留的，实际将不会显示出来
            ChallengeEnterGame, // 进入九豆赛
            OlympicSignup, // 报名奥运赛
            OlympicEnter, // 进入奥运赛
        }

       

        public UISprite ButtonSprite;
        public UIButton ButtonAction;

        /// <summary>
        /// Keeps its previous value when the default, missing-state or unknown-type branches hide
        /// the sprite, because those branches do not assign it.
        /// </summary>
        private ClickAction actionOnClick;

        MatchItem m_Item;
        /// <summary>
        /// Set clears this, so it refers to no earlier item's state until a provider lookup
        /// succeeds.
        /// </summary>
        private Olympic.Volatile m_Volatile;

        public void Set(MatchItem item)
        {
            m_Item = item;
            m_Volatile = null;
            UpdateAppearance();

            // 报名赛的状态改变时，刷新UI
            Olympic.VolatileProvider.OnUpdated -= UpdateAppearance;
            // Removing the handler before adding it means repeated Set calls never register it
            // twice, and switching to a non-Olympic item leaves it unsubscribed.
            if (item.Type == MatchType.Olympic)
            {
                Olympic.VolatileProvider.OnUpdated += UpdateAppearance;
            }
        }

  
        /// <summary>
        /// Without this, the provider's event would keep calling UpdateAppearance on a destroyed
        /// component.
        /// </summary>
        void OnDestroy()
        {
            Olympic.VolatileProvider.OnUpdated -= UpdateAppearance;
        }

        /// <summary>
        /// Hides both the sprite and the text first, so each branch only switches on what it shows.
        /// A Challenge item always becomes a yellow, enabled button with ChallengeEnterGame.
        /// </summary>
        void UpdateAppearance()
        {
            MatchItem it = m_Item;
            NGUITools.SetActive(ButtonSprite.gameObject, false);
            NGUITools.SetActive(TextCenter.Whole, false);

            if(it.Type == MatchType.Challenge)
            {
                NGUITools.SetActive(ButtonSprite.gameObject, true);
                NGUITools.SetActive(TextCenter.Whole, true);
                SetButton(ButtonAppearance.Yellow);
                TextCenter.Label.text = "马上报名";
                actionOnClick = ClickAction.ChallengeEnterGame;
            }
            else if (it.Type == MatchType.Olympic)
            {
                // SeriesId is a nullable read through Value, which throws if it is empty, so
                // Olympic items need one. A null result from the provider hides the sprite below.
                var olympic = Olympic.VolatileProvider.Get(it.SeriesId.Value);
                if (olympic != null)
                {
                    NGUITools.SetActive(ButtonSprite.gameObject, true);
                    NGUITools.SetActive(TextCenter.Whole, true);
                    m_Volatile = olympic;

                    // OpenForEnter gives a blue enter button when Joined is true and still offers
                    // the green signup when it is false. OpenForSignup with Joined true shows the
                    // disabled light-yellow waiting state.
                    switch (olympic.Status)
                    {
                        case Olympic.Status.Init:
                            SetButton(ButtonAppearance.Gray);
                            TextCenter.Label.text = "即将开启";
                            actionOnClick = ClickAction.No;
                            break;
                        case Olympic.Status.NotStarted:
                            SetButton(ButtonAppearance.Gray);
                            TextCenter.Label.text = "即将开启";
                            actionOnClick = ClickAction.No;
                            break;
                        case Olympic.Status.OpenForSignup:
                            if (!olympic.Joined)
                            {
                                SetButton(ButtonAppearance.Green);
                                TextCenter.Label.text = "报 名";
                                actionOnClick = ClickAction.OlympicSignup;
                            }
                            else
                            {
                                SetButton(ButtonAppearance.LightYellow);
                                TextCenter.Label.text = "等待进入";
                                actionOnClick = ClickAction.No;
                            }
                            break;
                        case Olympic.Status.OpenForEnter:
                            if (olympic.Joined)
                            {
                                SetButton(ButtonAppearance.Blue);
                                TextCenter.Label.text = "进入比赛";
                                actionOnClick = ClickAction.OlympicEnter;
                            }
                            else
                            {
                                SetButton(ButtonAppearance.Green);
                                TextCenter.Label.text = "报 名";
                                actionOnClick = ClickAction.OlympicSignup;
                            }
                            break;
                        case Olympic.Status.Running:
                            SetButton(ButtonAppearance.LightYellow);
                            TextCenter.Label.text = "正在进行";
                            actionOnClick = ClickAction.No;
                            break;
                        case Olympic.Status.End:
                            SetButton(ButtonAppearance.Gray);
                            TextCenter.Label.text = "已经结束";
                            actionOnClick = ClickAction.No;
                            break;
                        // An unknown status hides only the sprite; the text group switched on
                        // above is left active.
                        default:
                            NGUITools.SetActive(ButtonSprite.gameObject, false);
                            break;
                    }
                }
                else
                {
                    NGUITools.SetActive(ButtonSprite.gameObject, false);
                }
            }
            else
            {
                NGUITools.SetActive(ButtonSprite.gameObject, false);
            }
        }

        /// <summary>
        /// Starts from white, outlined text with hasEdge false. Each appearance then overrides the
        /// sprite, outline colour and label offset, and an unlisted value throws.
        /// </summary>
        void SetButton(ButtonAppearance appearance)
        {
            var hasEdge = false;
            Color edge = new Color();
            Color text = new Color(1f, 1f, 1f); // 默认白色
            bool textHasEdge = true;
            switch (appearance)
            {
                case ButtonAppearance.Yellow:
                    ButtonSprite.spriteName = "detailPopup_Button_Yellow";
                    // #BE7A22
                    edge = new Color(0.74509805f, 0.47843137f, 0.13333334f);
                    // The offset (2,4) is shared by the three appearances that enable the button;
                    // Gray and LightYellow use (0,-2).
                    TextCenter.Whole.transform.localPosition = new Vector3(2, 4);
                    hasEdge = true;
                    break;
                case ButtonAppearance.Green:
                    ButtonSprite.spriteName = "detailPopup_Button_Signup";
                    // #4a9c17
                    edge = new Color(0.2901961f, 0.6117647f, 0.09019608f);
                    TextCenter.Whole.transform.localPosition = new Vector3(2, 4);
                    hasEdge = true;
                    break;
                case ButtonAppearance.Blue:
                    ButtonSprite.spriteName = "detailPopup_Button_Enter";
                    // #028595
                    edge = new Color(0.007843138f, 0.52156866f, 0.6313726f);
                    TextCenter.Whole.transform.localPosition = new Vector3(2, 4);
                    hasEdge = true;
                    break;
                case ButtonAppearance.LightYellow:
                    ButtonSprite.spriteName = "detailPopup_Button_Tip";
                    // LightYellow drops the outline and colours the text instead, so edge keeps
                    // its default.
                    textHasEdge = false;
                    // #a1885d
                    text = new Color(0.6313726f, 0.53333336f, 0.38431373f);
                    TextCenter.Whole.transform.localPosition = new Vector3(0, -2);
                    hasEdge = false;
                    break;
                case ButtonAppearance.Gray:
                    ButtonSprite.spriteName = "detailPopup_Button_Disabled";
                    // #8a8a8a
                    edge = new Color(0.5411765f, 0.5411765f, 0.5411765f);
                    TextCenter.Whole.transform.localPosition = new Vector3(0, -2);
                    hasEdge = false;
                    break;
                default:
                    throw new System.InvalidOperationException();
            }

            // After the sprite name changes, this resizes the sprite to its native size. It also
            // copies the name into the button's normal sprite so the button's state handling does
            // not switch the old sprite back.
            ButtonSprite.MakePixelPerfect();
            ButtonAction.normalSprite = ButtonSprite.spriteName;

            TextCenter.Label.color = text;
            if (textHasEdge)
            {
                TextCenter.Label.effectStyle = UILabel.Effect.Outline8;
                TextCenter.Label.effectColor = edge;
            }
            else
            {
                TextCenter.Label.effectStyle = UILabel.Effect.None;
            }
            // hasEdge doubles as the enabled flag: Yellow, Green and Blue enable the button,
            // LightYellow and Gray disable it.
            ButtonAction.enabled = hasEdge;
        }
        /// <summary>
        /// Whole is the object that is toggled and offset; Label receives the text, colour and
        /// outline.
        /// </summary>
        [Header("指定按钮图文中 “仅有文字且居中” 的风格")]
        public UIElements.TextCenter TextCenter;
        public class UIElements
        {
            [System.Serializable]
            public class TextCenter
            {
                public GameObject Whole;
                public UILabel Label;
            }
        }
    }
}
