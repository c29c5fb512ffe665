/*
 * Holds a rank table for a trick-taking card game and helpers that add, remove and sort cards in
 * plain int arrays. Each card is an int whose high nibble is the shape and low nibble is the
 * number. Makelvl fills m_lvlCard from the trump shape and trump number in PlaySceneData, so it
 * has to run before sorting. CDL_SortCards reads those levels to order a hand. The first instance
 * to wake is exposed as a static singleton.
 */
using UnityEngine;
using System;
using ValviDor.Model;
namespace ValviDor.Model
{
    public class CardDataLogic : MonoBehaviour
    {

        /// <summary>
        /// Indexed as [shape][number][field], with shapes 0 to 4 and numbers 0 to 15. Field 0 is
        /// the rank level and field 1 is the shape level, both written by Makelvl.
        /// </summary>
        public int[][][] m_lvlCard = RectangularArrays.ReturnRectangularIntArray(5, 16, 2);

        public bool[] canCall = new bool[5];
        
        public static class RectangularArrays
        {
            public static  int[][] ReturnRectangularIntArray(int Size1, int Size2)
            {
                int[][] newArray = new int[Size1][];
                for (int array1 = 0; array1 < Size1; array1++)
                {
                    newArray[array1] = new int[Size2];
                }

                return newArray;
            }

            public static int[][][] ReturnRectangularIntArray(int Size1, int Size2, int Size3)
            {
                int[][][] newArray = new int[Size1][][];


                for (int array1 = 0; array1 < Size1; array1++)
                {
                    newArray[array1] = new int[Size2][];

                    for (int array2 = 0; array2 < Size2; array2++)
                    {
                        newArray[array1][array2] = new int[Size3];
                    }
                }

                return newArray;
            }

            public static byte[][] ReturnRectangularByteArray(int Size1, int Size2)
            {
                byte[][] newArray = new byte[Size1][];
                for (int array1 = 0; array1 < Size1; array1++)
                {
                    newArray[array1] = new byte[Size2];
                }
                return newArray;
            }
        }


        private static CardDataLogic instance = null;
        public static CardDataLogic Instance
        {
            get
            {
                return instance;
            }
        }
		
		void Awake()
        {
            Logger.Log("++++++CardDataLogic Awake++++++");
			// The first CardDataLogic to wake stays the singleton, and later instances do not
			// replace it.
			if(instance == null)
			{
				instance = this;
			}
        }

        void Start()
        {
            Logger.Log("++++++CardDataLogic Start++++++");
        }
        public void Destory()
        {
            Logger.Log("++++++CardDataLogic  Destory++++++");
        }

        public int[][][] Get_LVL()
        {
            return m_lvlCard;
        }

        /// <summary>
        /// Returns a new array one longer than oblist, with the card appended, and treats null as
        /// empty. For example, adding 5 to {3, 9} gives {3, 9, 5}.
        /// </summary>
        public int[] CDL_AddCard(int card, int[] oblist)
        {
            int Length = oblist == null ? 1 : oblist.Length + 1;
            int[] newcardlist = new int[Length];
            newcardlist[Length - 1] = card;
            if (Length - 1 > 0)
            {
                for (int i = 0; i < Length - 1; i++)
                {
                    newcardlist[i] = oblist[i];
                }
            }
            return newcardlist;
        }
        /// <summary>
        /// Appends the first length entries of add one by one, so each card allocates a new array.
        /// A null or zero-length add returns ob unchanged.
        /// </summary>
        public int[] CDL_AddCardList(int[] ob, int[] add, int length)
        {
            if (add == null || length == 0)
            {
                return ob;
            }
            Logger.Log("add.Length " + length);
            for (int i = 0; i < length; i++)
            {
                ob = CDL_AddCard(add[i], ob);
            }
            return ob;
        }

        public int[] CDL_AddCardList(int[] ob, short[] add, int length)
        {
            if (add == null || length == 0)
            {
                return ob;
            }
            for (int i = 0; i < length; i++)
            {
                ob = CDL_AddCard(add[i], ob);
            }
            return ob;
        }

        /// <summary>
        /// For each card to delete, marks the first matching entry with -1, which also changes the
        /// caller's array. The survivors are then copied and sorted by rank. When every card is
        /// removed the result is null, not an empty array.
        /// </summary>
        public int[] CDL_DelCards(int[] ob, int[] del, int delLength)
        {
            if (del == null || ob == null)
            {
                return ob;
            }
            int j = 0;
            for (int i = 0; i < delLength; i++)
            {
                for (int H = 0; H < ob.Length; H++)
                {
                    if (ob[H] == del[i])
                    {
                        ob[H] = -1;
                        j++;
                        break;
                    }
                }
            }
            if (ob.Length - j > 0)
            {
                int[] temp = new int[ob.Length - j];
                j = 0;
                for (int H = 0; H < ob.Length; H++)
                {
                    if (ob[H] != -1)
                    {
                        temp[j++] = ob[H];
                    }
                }
                return CDL_SortCards(Get_LVL(), temp);
            }
            return null;
        }

        /// <summary>
        /// An index outside the list returns the same list. A valid index returns a new array
        /// without that element.
        /// </summary>
        public int[] CDL_DelCardAt(int index, int[] list)
        {
            if (list != null && index > -1 && index < list.Length)
            {
                int[] newlist = new int[list.Length - 1];
                int localLen;
                int j = 0;
                for (localLen = 0; localLen < list.Length; localLen++)
                {
                    if (localLen != index)
                    {
                        newlist[j++] = list[localLen];
                    }
                }
                return newlist;

            }
            return list;
        }

        /// <summary>
        /// Sorts the list in place and returns it. Lower shape level comes first; within equal
        /// shape level, higher rank level comes first; and among equal ranks, the lower raw shape
        /// comes first.
        /// </summary>
        public int[] CDL_SortCards(int[][][] m_lvl, int[] list)
        {

            if (list == null)
            {
                return null;
            }
            if (list.Length == 1)
            {
                return list;
            }
            int j;
            int[] cardLevel = new int[list.Length];
            int[] cardShapeLevel = new int[list.Length];
            for (j = 0; j < list.Length; j++)
            {
                // A card whose shape or number falls outside the table is left at levels 0 instead
                // of stopping the sort.
                try
                {
                    cardLevel[j] = (byte)m_lvl[GetCardShape(list[j])][GetCardNumber(list[j])][0];
                    cardShapeLevel[j] = (byte)m_lvl[GetCardShape(list[j])][GetCardNumber(list[j])][1];
                }
                catch (Exception)
                {
                }
            }
            if (list.Length == 1)
            {
                return list;
            }
            for (j = 1; j < list.Length; j++)
            {
                if (cardShapeLevel[j - 1] > cardShapeLevel[j] ||  //花色
                    (cardShapeLevel[j - 1] == cardShapeLevel[j] && (
                    cardLevel[j - 1] < cardLevel[j] || //牌面
                        (cardLevel[j - 1] == cardLevel[j] && GetCardShape(list[j - 1]) > GetCardShape(list[j])//牌面相等按花色升序)
                        ))
                    ))
                {
                    int temp = list[j - 1];
                    list[j - 1] = list[j];
                    list[j] = temp;

                    temp = cardShapeLevel[j - 1];
                    cardShapeLevel[j - 1] = cardShapeLevel[j];
                    cardShapeLevel[j] = temp;


                    temp = cardLevel[j - 1];
                    cardLevel[j - 1] = cardLevel[j];
                    cardLevel[j] = temp;
                    // After each swap the scan restarts from the first pair, because the loop's
                    // increment takes j back to 1. The loop ends only after a full pass with no
                    // swap.
                    j = 0;
                }
            }
            return list;
        }

        /// <summary>
        /// For example, 0x2D gives shape 2 and number 13.
        /// </summary>
        public int GetCardShape(int cardVule)
        {
            return ((cardVule >> 4) & 0x0F);
        }

        public int GetCardNumber(int cardVule)
        {
            return (cardVule & 0x0F);
        }

        public void Makelvl(bool useNewlvl = false)
        {
            // A trump number of 14 is treated as 1, so both name the same card number in the
            // table.
            int k = PlaySceneData.Instance.bankerTrumpNumber;
            if (k == 14)
            {
                k = 1;
            }
            int i, j;
            int[] cardShapeLevel = new int[] { 0, 1, 2, 3, 4 };
            // When the trump shape is 2, 3 or 4, shape levels rotate so that the trump shape gets
            // level 1 and the shapes after it get 2, 3 and so on. The shapes before it count down
            // from 4. For example, trump shape 3 gives levels {0, 3, 4, 1, 2}. Otherwise levels
            // stay equal to the shape.
            if (!useNewlvl)
            {
                if (PlaySceneData.Instance.m_OrderShape == 2 || PlaySceneData.Instance.m_OrderShape == 3 || PlaySceneData.Instance.m_OrderShape == 4)
                {
                    cardShapeLevel[PlaySceneData.Instance.m_OrderShape] = 1;
                    i = PlaySceneData.Instance.m_OrderShape + 1;
                    j = 2;
                    while (i <= 4)
                    {
                        cardShapeLevel[i] = j;
                        i++;
                        j++;
                    }
                    i = PlaySceneData.Instance.m_OrderShape - 1;
                    j = 4;
                    while (i >= 1)
                    {
                        cardShapeLevel[i] = j;
                        i--;
                        j--;
                    }
                }
            }
            i = 1;
            while (i < 5)
            {
                j = 1;
                while (j < 14)
                {
                    // The trump shape always gets shape level 0, so it sorts first.
                    if (i == PlaySceneData.Instance.m_OrderShape)
                    {
                        m_lvlCard[i][j][1] = 0;
                    }
                    else
                    {
                        m_lvlCard[i][j][1] = cardShapeLevel[i];
                    }
                    // Ranks skip the trump number. With k = 5, numbers 2 to 4 get ranks 1 to 3 and
                    // numbers 6 to 13 get 4 to 11. Number 1 would get rank 0 and is raised to 12
                    // below. With k = 1, every rank moves up by one.
                    if (j < k)
                    {
                        m_lvlCard[i][j][0] = j - 1;
                    }
                    else
                    {
                        m_lvlCard[i][j][0] = j - 2;
                    }
                    if (k == 1)
                    {
                        m_lvlCard[i][j][0]++;
                    }
                    // The trump-number card gets rank 14 in the trump shape and 13 in the other
                    // shapes. All of them get shape level 0, so they sort with the trump shape.
                    if (j == k)
                    {
                        if (i == PlaySceneData.Instance.m_OrderShape)
                        {
                            m_lvlCard[i][j][0] = 14;
                        }
                        else
                        {
                            m_lvlCard[i][j][0] = 13;
                        }
                        m_lvlCard[i][j][1] = 0;
                    }
                    if (m_lvlCard[i][j][0] == 0)
                    {
                        m_lvlCard[i][j][0] = 12;
                    }
                    j++;
                }
                ++i;
            }
            // Shape 0's numbers 14 and 15 rank above everything else. They get 14 and 15 when the
            // trump shape is 0, and 15 and 16 otherwise, so they stay above the trump-shape trump
            // number, which is 14 in that case.
            if (PlaySceneData.Instance.m_OrderShape == 0)
            {
                m_lvlCard[0][14][0] = 14;
                m_lvlCard[0][15][0] = 15;
            }
            else
            {
                m_lvlCard[0][14][0] = 15;
                m_lvlCard[0][15][0] = 16;
            }
            m_lvlCard[0][14][1] = m_lvlCard[0][15][1] = 0;
        }
    }
}
