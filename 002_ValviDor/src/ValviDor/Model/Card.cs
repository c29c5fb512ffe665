/*
 * Models playing cards for display and for exchange with the server. UpCard holds a card's shape
 * and number bytes plus layout and selection state, prints a short code, and packs itself into one
 * server byte. CARD converts between a 1 to 54 character code and a shape and number. UpCards
 * keeps UpCard objects in a list capped at 33, and its add, remove and clear methods keep
 * m_CurrentLength equal to the list's count.
 */
using UnityEngine;

using ValviDor.Rules.Interfaces;

namespace ValviDor.Model
{
    [System.Serializable]
    public class UpCard : IUpCard
    {
        #region 常量和变量

        /// <summary>
        /// 牌面的宽高
        /// </summary>
        public const int CARDWIDTH = 124;                                           // 牌的宽 = 124
        public const int CARDHEIGHT = 170;                                          // 牌的高 = 170
        /// <summary>
        /// 上一组牌的最大间隔，比例常量
        /// </summary>
        public static int SPREAD_MAX_MARGIN = 64;    // 上一组牌的扩展最大量, 比例常量
        // 最大和最小间隔
        public static int MAX_MARGIN_H = 66;
        public static int MIN_MARGIN_H = 35;

        public int id = -1;                                                          //玩家出牌的ID值，唯一的
        public int index = -1;                                          //玩家出牌的顺序
        public byte m_Kind;                                          //王或不是王
        public byte m_Level;                             //等级表示
        public bool isTheLastOfOneKind;                 //就是牌面最后一张牌，为了定义最大间隔；
        public bool isBackCard;                                 //牌背或牌面
        public bool bHover;
        public bool isForce;
        public bool isFocused;                                                      //牌被托起来
        public int offsetX;
        public int offsetV;
        public int changeX;
        public int changeY;
        public byte m_Shape { get; set; }           //牌的花色
        public byte m_Number { get; set; }             //牌的值
        public bool bSelect { get; set; }             //是否被选中
        public bool Disabled { get; set; }            //是否无效

        #endregion

        /// <summary>
        /// The id initializer of -1 is overwritten here, so a new card's id is 0.
        /// </summary>
        public UpCard()
        {
            m_Kind = 0;
            m_Level = 0;
            isTheLastOfOneKind = false;

            m_Shape = 0x00;
            m_Number = 0x00;
            isBackCard = false;
            bSelect = false;
            bHover = false;
            isForce = false;
            isFocused = false;
            Disabled = false;
            offsetX = 0;
            changeX = 0;
            changeY = 0;
            offsetV = 0;
            id = 0;
            index = -1;
        }

        public override string ToString()
        {
            string str = string.Empty;
            // A shape outside these four cases adds no letter.
            switch ((PokerShape)m_Shape)
            {
                case PokerShape.shapeSpade: str += "S"; break;
                    case PokerShape.shapeHeart: str += "H"; break;
                case PokerShape.shapeClub: str += "C"; break;
                case PokerShape.shapeDiamond: str += "D"; break;
            }

            // Named numbers become letters, with R and r doubled; any other number is written as
            // its decimal value.
            switch ((PokerNumber)m_Number)
            {
                case PokerNumber.numberR:
                    str += "RR";
                    break;
                case PokerNumber.numberr:
                    str += "rr";
                    break;
                case PokerNumber.numberK:
                    str += "K";
                    break;
                case PokerNumber.numberQ:
                    str += "Q";
                    break;
                case PokerNumber.numberJ:
                    str += "J";
                    break;
                case PokerNumber.numberT:
                    str += "T";
                    break;
                case PokerNumber.numberA:
                    str += "A";
                    break;
                default:
                    str += (int)m_Number;
                    break;
            }

            return str;
        }

        public byte ToServerCardCode()
        {
            // Shape goes in the high four bits and number in the low four: shape 2 with number 5
            // gives 0x25 (37). The two parts only stay separate while number is below 16.
            return (byte)((m_Shape << 4) | m_Number);
        }
    }

    public struct CARD
    {
        public int shape;               // 牌的花色 1~4表示黑桃到方块，0表示王牌
        public int number;              // 牌的值
        public bool bSelected;          // 是否被选中

        /// <summary>
        /// Uses nothing from the struct it is called on; the result is a new, unselected CARD.
        /// </summary>
        public CARD char2CARD(char c)
        {
            CARD tempCARD = new CARD();
            // Codes 1 to 52 are ordinary cards, and 53 and 54 map to shape 0 with numbers 14 and
            // 15. Anything else gives shape 0 and number 0.
            if (c < 1 || c > 54)
                tempCARD.shape = (tempCARD.number = 0);
            else
                if (c > 52)
                {
                    tempCARD.shape = 0;
                    tempCARD.number = c - 39;
                }
                else
                {
                    // A remainder of 0 is the thirteenth card of shape c/13; otherwise the shape
                    // is c/13 + 1. So 13 gives shape 1, number 13, and 14 gives shape 2, number 1.
                    tempCARD.shape = c / 13;
                    tempCARD.number = c % 13;
                    if (tempCARD.number == 0)
                        tempCARD.number = 13;
                    else
                        tempCARD.shape++;
                }
            tempCARD.bSelected = false;
            return tempCARD;
        }

        public char CARD2char(CARD card)
        {
            if (card.shape == 0 && card.number == 0)
                return (char)0;
            if (card.shape == 0)
            {
                if (card.number == 14)
                    return (char)53;
                if (card.number == 15)
                    return (char)54;
            }
            // Inverse of char2CARD: shape 2 with number 1 gives 13 + 1 = 14. Shape 0 with 14 or 15
            // gives 53 or 54, and shape 0 with number 0 gives 0.
            return (char)((card.shape - 1) * 13 + card.number);
        }
    }

    public class UpCards
    {
        internal System.Collections.Generic.List<UpCard> m_Cards;
        /// <summary>
        /// Cap on the number of cards held; AddCard ignores cards beyond it.
        /// </summary>
        readonly int MAX_CARDS_LEN = 33;
        public int m_CurrentLength;

        public UpCards()
        {
            m_Cards = new System.Collections.Generic.List<UpCard>();
            m_Cards.Clear();
            m_CurrentLength = 0;
        }

        public void AddCard(UpCard iCard)
        {
            // A full list drops the card without any signal.
            if (m_CurrentLength == MAX_CARDS_LEN)
                return;
            m_Cards.Add(iCard);
            m_CurrentLength++;
        }

        public void AddCard(int number, int shape, int kind)
        {
            UpCard tempCard = new UpCard();
            tempCard.m_Kind = (byte)kind;
            tempCard.m_Number = (byte)number;
            tempCard.m_Shape = (byte)shape;
            tempCard.m_Level = 0;
            AddCard(tempCard);
        }

        /// <summary>
        /// Copies dst's fields into the card stored at index; bHover, Disabled and index are left
        /// unchanged.
        /// </summary>
        public void CopyCard(int index, UpCard dst)
        {
            if (m_Cards[index] != null && dst != null)
            {
                m_Cards[index].bSelect = dst.bSelect;
                m_Cards[index].isForce = dst.isForce;
                m_Cards[index].m_Kind = dst.m_Kind;
                m_Cards[index].isTheLastOfOneKind = dst.isTheLastOfOneKind;
                m_Cards[index].m_Level = dst.m_Level;
                m_Cards[index].m_Number = dst.m_Number;
                m_Cards[index].m_Shape = dst.m_Shape;
                m_Cards[index].isBackCard = dst.isBackCard;
                m_Cards[index].isFocused = dst.isFocused;
                m_Cards[index].offsetX = dst.offsetX;
                m_Cards[index].offsetV = dst.offsetV;
                m_Cards[index].changeX = dst.changeX;
                m_Cards[index].changeY = dst.changeY;
                m_Cards[index].id = dst.id;
            }
        }

        public void RemoveAt(int index)
        {
            // Out-of-range indexes are ignored, keeping m_CurrentLength in step with the list.
            if (index >= 0 && index < m_CurrentLength)
            {
                m_Cards.RemoveAt(index);
                m_CurrentLength--;
            }
        }

        public void Display()
        {
            if (m_CurrentLength == 0)
                return;

            for (int i = 0; i < m_CurrentLength; i++)
            {
                var card = m_Cards[i];
                Logger.Log(string.Format("------card number: {0} shape: {1}------", card.m_Number, card.m_Shape));
            }
        }

        public int Length()
        {
            return m_CurrentLength;
        }
        public UpCard GetCardbyIndex(int index)
        {
            // An index at or past the count returns null; a negative index is passed to the list,
            // which throws.
            if (index < m_CurrentLength)
                return m_Cards[index];
            return null;
        }

        public void Clear()
        {
            m_Cards.Clear();
            m_CurrentLength = 0;
        }
    }
}
