/*
 * Renders one small card sprite from an UpCard. DrawCard copies the card's fields, positions and
 * layers the sprite, then shows either a number-and-shape pair or a joker image.
 */
using UnityEngine;
using System.Text;
using ValviDor.Model;
namespace ValviDor.MainGame
{
    public class SmallCardGameObject : MonoBehaviour
    { 
        public UpCard Card;
        [HideInInspector]
        public UISprite selfSprite;
        [HideInInspector]
        public UISprite Number;
        [HideInInspector]
        public UISprite Shape;
        [HideInInspector]
        public UISprite Joker;
        private StringBuilder shapeSb = new StringBuilder ();
        private int _depth;
        StringBuilder _numSb = new StringBuilder ();
        private string xiaowang = "joker1";
        private string dawang = "joker2";
        private string[] shapeStrArray = { string.Empty, "黑桃", "红桃", "梅花", "方块"  };
        /// <summary>
        /// Shifts the card vertically by offsetV on top of changeY.
        /// </summary>
        public Vector3 Position {
            get {
                return new Vector3 (Card.changeX, Card.changeY + Card.offsetV, 0);
            }
        }
        public static int cardWidth = 41;
        int startDepth = 50;
        private Vector3 localScale = new Vector3(1f , 1f ,1f);
        private void Awake () {
            findSprite ();
        }
        // Use this for initialization
        void Start()
        {
        }

        private void findSprite () {
            selfSprite = gameObject.GetComponent<UISprite> ();
            Number = transform.Find ("Number").gameObject.GetComponent<UISprite> ();
            Shape = transform.Find ("Shape").gameObject.GetComponent<UISprite> ();
            Joker = transform.Find ("Joker").gameObject.GetComponent<UISprite> ();
            // All three child sprites start hidden until DrawCard enables the right ones.
            Number.enabled = Shape.enabled = Joker.enabled = false;
        }

        public void DrawCard (Model.UpCard card) {
            Card.changeX = card.changeX;
            Card.changeY = card.changeY;
            Card.bSelect = card.bSelect;
            Card.isBackCard = card.isBackCard;
            Card.isFocused = card.isFocused;
            this.Card.m_Kind = card.m_Kind;
            this.Card.m_Level = card.m_Level;
            this.Card.m_Shape = card.m_Shape;
            this.Card.m_Number = card.m_Number;
            // Depth grows with horizontal position, so cards further right draw on top: changeX
            // 440 gives 440 / 22 + 50 = 70. A result below zero, such as changeX -1122 giving -1,
            // is mirrored to 50 + 1 = 51.
            _depth = Card.changeX / 22 + startDepth;
            if (_depth < 0)
            {
                _depth = startDepth + -_depth;
            }
            selfSprite.depth = _depth;
            var shape = this.Card.m_Shape;
            var num = this.Card.m_Number;
            shapeSb.Remove (0, shapeSb.Length);
            // m_Shape indexes shapeStrArray, so it must be 0 to 4; the chosen entry becomes the
            // Shape sprite name.
            shapeSb.Append (shapeStrArray [shape]);
            gameObject.transform.localPosition = Position;
            gameObject.transform.localScale = localScale;
            // Child sprites sit one depth above the card body so they draw over it.
            _depth = _depth + 1;
            Joker.depth = Shape.depth = Number.depth = _depth;
            if (shape > 0)
            {
                _numSb.Remove (0, _numSb.Length);
                _numSb.Append (num);
                // Shapes 1 and 3 use the bare number as the sprite name, while shapes 2 and 4 add
                // a dash: number 5 of shape 2 gives 5-.
                _numSb.Append ( (shape == 1 || shape == 3) ? string.Empty : "-");
                Number.spriteName = _numSb.ToString();
                Shape.spriteName = shapeSb.ToString();
                Number.enabled = Shape.enabled = true;
                Joker.enabled = false;
            }
            else
            {
                // Shape 0 is the joker branch: number 14 uses joker1, and any other number uses
                // joker2.
                Joker.spriteName = num == 14 ? this.xiaowang : this.dawang;
                Number.enabled = Shape.enabled = false;
                Joker.enabled = true;
            }
        }

    }
}	
