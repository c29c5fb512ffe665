/*
 * Displays one hand card in NGUI and routes its touch input. Awake finds the child sprites and
 * hides the face parts. Start binds the press, drag-over and release events to named methods on
 * the root view controller, passing this GameObject. DrawCard then takes an UpCard, sets the layer
 * depths, sprite names and markers, and moves the card to the position given by its offsets.
 * Update runs every frame: it sets the button state from the card's flags, or hands the card back
 * to the pool manager when the card has number 0 or no button.
 */
using ValviDor.Model;
using UnityEngine;
using System.Text;
using System.Collections.Generic;

namespace ValviDor.MainGame
{
    public class UpCardGameObject : MonoBehaviour
    {
        // 手牌偏移位置
        public static int cardOffsetH = 32;
        private const int cardH = 160;
        [HideInInspector]
        public UISprite selfSprite;
        [HideInInspector]
        public UISprite Number1;
        [HideInInspector]
        public UISprite Number2;
        [HideInInspector]
        public UISprite Type1;
        [HideInInspector]
        public UISprite Type2;
        [HideInInspector]
        public UISprite Joker;
        [HideInInspector]
        public UISprite Zhu;
        [HideInInspector]
        public UISprite Dipai;
        [HideInInspector]
        public UISprite DipaiEnhance;
        [HideInInspector]
        public UISprite Overlay;

        public int depth;
        /// <summary>
        /// Each card takes four depth slots starting at index*4+369. For index 2, the body is 377,
        /// the faces and markers 378, DipaiEnhance 379 and Overlay 380, and the card at index 3
        /// starts at 381.
        /// </summary>
        private static int startDepth = 370;

        public UpCard Card = new UpCard();
        private UIButton cardBtn;
        private UIEventTrigger trigger;
        private StringBuilder shapeSb = new StringBuilder();
        private StringBuilder _numSb = new StringBuilder();

        private string xiaowang = "小王";
        private string dawang = "大王";
        /// <summary>
        /// This array is indexed by m_Shape, from 0 to 4. Index 0 is empty because shape 0 is a
        /// joker, and the other entries are used as suit sprite names.
        /// </summary>
        private string[] shapeStrArray = new string[] { string.Empty, "黑桃", "红桃", "梅花", "方块" };
        private Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Vector3 Position
        {
            get
            {
                // The x value is changeX + offsetX and the y value is changeY + offsetV. DrawCard
                // sets offsetV to lift selected cards.
                return new Vector3((float)(Card.changeX + Card.offsetX), (float)(Card.changeY + Card.offsetV), 0f);
            }
        }

        void Awake()
        {
            findSprite();
        }

        void Start()
        {
            var select = GetComponent<UIEventTrigger>();
          
            var components = transform.root.GetComponents<MonoBehaviour>();
            MonoBehaviour target = null;
            // If both controller types are on the root, the later one in the array wins. If
            // neither is there, target stays null.
            foreach (var c in components)
            {
                if (c is MainGameViewController || c is TutorialViewController)
                {
                    target = c;
                }
            }
            // Each handler is looked up by name on the controller, and this card's GameObject is
            // bound as its argument so the controller can tell which card was touched.
            select.onPress = CreateDelegate(target, "onPressCard", this.gameObject);
            select.onDragOver = CreateDelegate(target, "OnDragOverCard", this.gameObject);
            select.onRelease = CreateDelegate(target, "OnReleaseCard", this.gameObject);
        }

        void Update()
        {
            UpdateCard();
        }

        private void findSprite()
        {
            selfSprite = this.gameObject.GetComponent<UISprite>();
            this.Number1 = transform.Find("Number1").gameObject.GetComponent<UISprite>();
            this.Number2 = transform.Find("Number2").gameObject.GetComponent<UISprite>();
            this.Type1 = transform.Find("Type1").gameObject.GetComponent<UISprite>();
            this.Type2 = transform.Find("Type2").gameObject.GetComponent<UISprite>();
            this.Joker = transform.Find("Joker").gameObject.GetComponent<UISprite>();
            this.Zhu = transform.Find("Zhu").gameObject.GetComponent<UISprite>();
            this.Dipai = transform.Find("Dipai").gameObject.GetComponent<UISprite>();
            this.DipaiEnhance = transform.Find("DipaiEnhance").gameObject.GetComponent<UISprite>();
            this.Overlay = transform.Find("Overlay").gameObject.GetComponent<UISprite>();
            // Every face part starts hidden until DrawCard decides what to show. Overlay is not
            // touched here.
            this.DipaiEnhance.enabled = this.Dipai.enabled = this.Zhu.enabled = this.Joker.enabled = this.Type2.enabled = this.Type1.enabled = this.Number2.enabled = this.Number1.enabled = false;
            cardBtn = this.GetComponent<UIButton>();
        }

        /// <summary>
        /// 生成牌
        /// </summary>
        public void DrawCard(UpCard card)
        {
            this.Card = new UpCard();
            // The card is held by reference, so later changes the caller makes to it, such as
            // bSelect or Disabled, are seen by Update.
            this.Card = card;
            depth = card.index * 4 + startDepth - 1;
            selfSprite.depth = depth;
            //根据牌的点数设置显示数字
            int shapeIndex = this.Card.m_Shape;
            int numberIndex = this.Card.m_Number;
            shapeSb.Remove(0, shapeSb.Length);
            // A shape outside 0 to 4 would index past shapeStrArray.
            shapeSb.Append(this.shapeStrArray[shapeIndex]);
            this.gameObject.transform.localScale = localScale;
            depth = depth + 1;
            Number1.depth = Dipai.depth = Zhu.depth = Joker.depth = Type2.depth = Type1.depth = Number2.depth = depth;
            DipaiEnhance.depth = depth + 1;
            Overlay.depth = depth + 2;
            //判断赋值牌上点数
            if (shapeIndex > 0)
            {
                this._numSb.Remove(0, this._numSb.Length);
                this._numSb.Append(numberIndex);
                // Shapes 1 and 3 use the plain number as the sprite name, while 2 and 4 add "-".
                // For example, number 12 with shape 2 gives "12-".
                this._numSb.Append(shapeIndex == 1 || shapeIndex == 3 ? string.Empty : "-");
                this.Number1.spriteName = this.Number2.spriteName = this._numSb.ToString();
                this.Type1.spriteName = this.Type2.spriteName = this.shapeSb.ToString();
                this.Number2.enabled = this.Number1.enabled = this.Type1.enabled = this.Type2.enabled = true;

                this.Joker.enabled = false;
            }
            else
            {
                // Number 14 shows the 小王 sprite, and any other joker number shows 大王.
                this.Joker.spriteName = numberIndex == 14 ? xiaowang : dawang;
                this.Number2.enabled = this.Number1.enabled = this.Type1.enabled = this.Type2.enabled = false;
                this.Joker.enabled = true;
            }

            //判断是否为主
            if (Card.m_Kind == 0 && Card.m_Shape != 0)
            {
                this.Zhu.enabled = true;
            }
            else
            {
                this.Zhu.enabled = false;
            }
            if (Card.isBackCard)
            {
                this.Dipai.enabled = true;
                this.DipaiEnhance.enabled = true;

            }
            else
            {
                this.Dipai.enabled = false;
                this.DipaiEnhance.enabled = false;
            }
            HuanLeGameSo.GAME_STATUS status;
            // When the PlaySceneData singleton is absent, the status comes from the
            // TutorialPlaySceneData on the root.
            if (PlaySceneData.Instance == null)
            {
                status = this.transform.root.GetComponent<TutorialPlaySceneData>().GameStatus;
            }
            else
            {
                status = PlaySceneData.Instance.GameStatus;
            }
            if (!Card.bSelect)
            {
                Card.offsetV = 0;
                // During GS_GIVE, an unselected card also snaps its y to 0 at once, before the
                // move below.
                if (status == HuanLeGameSo.GAME_STATUS.GS_GIVE)
                {
                    Vector3 t = this.transform.localPosition;
                    this.transform.localPosition = new Vector3(t.x, 0, t.z);
                }
            }
            else
            {
                Card.offsetV = cardOffsetH;
            }
            // In GS_ORDER the card jumps into place. Otherwise it tweens there over 0.4 seconds in
            // local space.
            if (status == HuanLeGameSo.GAME_STATUS.GS_ORDER)
            {
                this.gameObject.transform.localPosition = Position;
            }
            else
            {
                iTween.MoveTo(this.gameObject, iTween.Hash("time", 0.4f, "easeType", iTween.EaseType.easeOutExpo, "islocal", true, "position", Position));
            }
        }

        /// <summary>
        /// 更新牌
        /// </summary>
        public void UpdateCard()
        {
            if (Card.m_Number != 0 && cardBtn != null)
            {
                try
                {
                    // Disabled takes priority over hover.
                    if (Card.Disabled)
                    {
                        cardBtn.state = UIButtonColor.State.Disabled;
                    }
                    else
                    {
                        cardBtn.state = Card.bHover ? UIButtonColor.State.Hover : UIButtonColor.State.Normal;
                    }
                }
                catch
                {
                }
            }
            else {
                // Both the card data and its GameObject are passed to the pool manager. This
                // repeats on each frame that the condition holds.
                SJPoolManager.Instance.RemoveLCard(this.Card);
                SJPoolManager.Instance.RemoveLCard(this.gameObject);
            }
        }
        void OnDisable()
        {
            // Resetting the position and stopping the tween means a reused object does not resume
            // an old move.
            this.transform.localPosition = Vector3.zero;
            iTween.Stop(this.gameObject);
        }

        private List<EventDelegate> CreateDelegate(MonoBehaviour target, string methodName, GameObject go)
        {
            List<EventDelegate> delegates = new List<EventDelegate>();
            EventDelegate ed = new EventDelegate();
            ed.target = target;
            ed.methodName = methodName;
            delegates.Add(ed);
            // Reading slot 0 requires the named method to take at least one parameter, and the
            // card's GameObject is bound to it.
            EventDelegate.Parameter parameter = ed.parameters[0];
            parameter.obj = go;
            return delegates;
        }
    }
}
