/*
 * Draws one played card with NGUI sprites and keeps its button state in step with the card's flags
 * every frame. DrawCard copies the given card into Card, derives draw depth from its position, and
 * picks sprites: a suited card shows number and suit, a card with shape 0 shows a joker sprite,
 * and the Zhu mark appears for kind 0. Update reads Card's Disabled and bHover flags and hands the
 * object back to SJPoolManager once Card's number is 0.
 */
using System.Text;
using UnityEngine;
using ValviDor.Model;

namespace ValviDor.MainGame
{
    public class OutCardGameObject : MonoBehaviour {

        public static int cardWidth = 76;
        public static int cardHeight = 99;
        public static int startDepth = 240;

        public Vector3 Position { get { return new Vector3(Card.changeX, Card.changeY, 0); } }

        [HideInInspector]
        public UISprite selfSprite;
        [HideInInspector]
        public UISprite Number;
        [HideInInspector]
        public UISprite Shape;
        [HideInInspector]
        public UISprite Joker;
        [HideInInspector]
        public UISprite Zhu;
        private UIButtonColor cardBtn;

        public UpCard Card;
        private int _depth;

        private StringBuilder shapeSb = new StringBuilder();
        private StringBuilder _numSb = new StringBuilder();

        private string xiaowang = "小王";
        private string dawang = "大王";
        private string[] shapeStrArray = new string[]{string.Empty, "黑桃", "红桃", "梅花", "方块"};
        private Vector3 localScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Child objects named Number, Shape, Joker and Zhu must exist or findSprite throws; all
        /// four start hidden until DrawCard enables the right ones.
        /// </summary>
        void Awake()
        {
            findSprite();
        }

        void Start()
        {

        }

        void Update()
        {
            UpdateCard();
        }

        private void findSprite()
        {
            selfSprite = gameObject.GetComponent<UISprite>();
            Number = transform.Find("Number").gameObject.GetComponent<UISprite>();
            Shape = transform.Find("Shape").gameObject.GetComponent<UISprite>();    
            Joker = transform.Find("Joker").gameObject.GetComponent<UISprite>();
            Zhu = transform.Find("Zhu").gameObject.GetComponent<UISprite>();
            Zhu.enabled = Joker.enabled = Shape.enabled = Number.enabled = false;
            cardBtn = GetComponent<UIButtonColor>();
        }

        public void DrawCard(UpCard card)
		{   
            //预置牌
            if (card.m_Number == 0 && card.m_Shape == 0)
            {
                return;
            }
			Card.changeX = card.changeX;
			Card.changeY = card.changeY;
			Card.bSelect = card.bSelect;
			Card.isBackCard = card.isBackCard;
			Card.isFocused = card.isFocused;
			Card.m_Kind = card.m_Kind;
            Card.m_Level = card.m_Level;
            Card.m_Shape = card.m_Shape;
            Card.m_Number = card.m_Number;
            Card.isTheLastOfOneKind = card.isTheLastOfOneKind;

            // Cards further right or further from y 311 get higher depth and draw on top: changeX
            // 0, changeY 311 gives 603/11 = 54 with integer division, plus 240 = 294, and the
            // child sprites then use 295.
            _depth = (Card.changeX + 603 + Mathf.Abs(Card.changeY - 311)) / 11 + startDepth;

			selfSprite.depth = _depth;
			
            int shape = Card.m_Shape;
			int number = Card.m_Number;

            shapeSb.Remove(0, shapeSb.Length);
            shapeSb.Append(shapeStrArray[shape]);

            gameObject.transform.localPosition = Position;

            gameObject.transform.localScale = localScale;

            _depth += 1;
            Number.depth = Shape.depth = Joker.depth = Zhu.depth = _depth;
            
            if(shape > 0)
            {
                _numSb.Remove(0, _numSb.Length);
                _numSb.Append(number);
                // Shapes 2 and 4 use number sprites with a trailing "-", so number 10 of shape 2
                // becomes "10-"; shapes 1 and 3 use the plain number. Shape must be 0 to 4 to
                // index shapeStrArray.
                _numSb.Append((shape == 1 || shape == 3)? string.Empty : "-");
                Number.spriteName = _numSb.ToString();
                Shape.spriteName = shapeSb.ToString();

                Shape.enabled = Number.enabled = true;
                Joker.enabled = false;
            }
            else
            { 
                // Number 14 selects the xiaowang sprite; any other number here selects dawang.
                Joker.spriteName = number == 14 ? xiaowang : dawang;
                Shape.enabled = Number.enabled = false;
                Joker.enabled = true;
            }

            if (Card.m_Kind == 0 && Card.m_Shape != 0)
            {
                Zhu.enabled = true;
            }
            else
            {
                Zhu.enabled = false;
            }
        }
        
        public void UpdateCard()
        {
            if (Card.Disabled)
            {
                cardBtn.state = UIButtonColor.State.Disabled;
            }
            else
            {
				cardBtn.state = (Card.bHover) ? UIButtonColor.State.Hover : UIButtonColor.State.Normal;
            }

            // Checked every frame, so the object goes back to the pool as soon as its card's
            // number is cleared.
            if (Card.m_Number == 0)
            {
                SJPoolManager.Instance.RemoveOutCard(gameObject);
            }
        }
    }
}
