/*
 * Keeps a card ranking table for the tutorial game, plus helpers that edit and sort hands held as
 * int arrays. Each card int packs its shape in bits 4 to 7 and its number in bits 0 to 3. Makelvl
 * fills m_lvlCard from the trump number and order shape on TutorialPlaySceneData; until it runs,
 * every entry is zero. CDL_SortCards orders hands by that table, and CDL_DelCards re-sorts what
 * remains with it. The add and delete helpers return new arrays when they change anything, but
 * CDL_DelCards also overwrites entries in the array passed to it.
 */
using UnityEngine;

namespace ValviDor.Model
{
    public class TutorialCardDataLogic : MonoBehaviour

    {
        //这是所有牌的数值大小判断数组
        public int[][][] m_lvlCard =
            RectangularArrays.ReturnRectangularIntArray(5, 16, 2);

        public bool[] canCall = new bool[5];

        private static TutorialCardDataLogic instance = null;

        public static TutorialCardDataLogic Instance
        {
            get
            {
                return TutorialCardDataLogic.instance;
			}
		}

        private void Awake()
        {
            // Only the first instance to wake becomes Instance; later ones do not replace it.
            if (TutorialCardDataLogic.instance == null)
            {
            TutorialCardDataLogic.instance = this;
            }
        }

        public int[][][] Get_LVL()
        {
            return m_lvlCard;
        }

        public int[] CDL_AddCard(int card, int[] oblist)
        {
            // A null list counts as empty: adding 7 to null gives [7], and adding 7 to [3, 5]
            // gives [3, 5, 7].
            int num = (oblist == null) ? 1 : (oblist.Length + 1);//增加一个位置，存储新增的牌
            int[] array = new int[num];

            array[num - 1] = card;
            if (num - 1 > 0)//如果存储已有的牌
            {
                for (int i = 0; i < num - 1; i++)
                {
                    array[i] = oblist[i];
                }
            }
            return array;
        }

        public int[] CDL_AddCardList(int[] ob, int[] add, int length)
        {
            // Appends the first length entries of add one at a time, each through a fresh array
            // copy; with nothing to add, ob comes back as given, even when it is null.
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

        /// <summary>
        /// Same as the int overload, widening each short to int.
        /// </summary>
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

        public int[] CDL_DelCards(int[] ob, int[] del, int delLength)
        {
            if (del == null || ob == null)
            {
                return ob;
            }
            // For each del entry, only the first matching card is marked -1, so deleting [18, 18]
            // removes two copies while [18] removes one.
            int num = 0;
            for (int i = 0; i < delLength; i++)
            {
                for (int j = 0; j < ob.Length; j++)
                {
                    if (ob[j] == del[i])
                    {
                        ob[j] = -1;
                        num++;
                        break;
                    }
                }
            }
            // Survivors are compacted in order and re-sorted with the current table; if every card
            // was removed, the result is null rather than an empty array.
            if ((ob.Length - num) > 0)
            {
                int[] array = new int[ob.Length - num];
                num = 0;
                for (int j = 0; j < ob.Length; j++)
                {
                    if (ob[j] != -1)
                    {
                        array[num++] = ob[j];
                    }
                }
                array = CDL_SortCards(Get_LVL(), array);
                return array;
            }
            return null;
        }

        public int[] CDL_DelCardAt(int index, int[] list)
        {
            if (list != null && index > -1 && index < list.Length)//实际有牌，同时删除有效位置
            {
                // A null list or an invalid index returns the same array unchanged; otherwise this
                // copy skips the given position, so index 1 of [4, 6, 8] gives [4, 8].
                int[] array = new int[list.Length - 1];
                int num = 0;
                for (int i = 0; i < list.Length; i++)
                {
                    if (i == index)//匹配位置
                    {
                        continue;
                    }
                    array[num++] = list[i];
                }
                return array;
            }
            return list;
        }

        public int[] CDL_SortCards(int[][][] m_lvl, int[] list)
        {
            if (list == null)
            {
                return null;
            }
            // Sorts list in place and returns it; an empty array passes through the loop
            // untouched.
            if (list.Length == 1) //如果只有一张牌则，直接返回
                return list;

            int num;
            int[] array = new int[list.Length];
            int[] array2 = new int[list.Length];
            for (num = 0; num < list.Length; num++)
            {
                // A shape above 4 falls outside the table's first dimension; the exception is
                // swallowed, and that card keeps rank and group 0.
                try
                {
                array[num] = (byte)m_lvl[GetCardShape(list[num])][GetCardNumber(list[num])][0];
                array2[num] = (byte)m_lvl[GetCardShape(list[num])][GetCardNumber(list[num])][1];
                }
                catch (System.Exception)
                {

                }
            }

            // Whenever a neighbouring pair is out of order, all three parallel arrays are swapped
            // and the scan restarts from the front. The final order is group ascending, then rank
            // descending, then shape ascending. After Makelvl, that puts group 0 cards first, with
            // the highest rank leading; these are order-shape cards, level cards and jokers.
            num = 1;
            while (num < list.Length)
            {
                if (array2[num - 1] > array2[num] || 
                    (array2[num - 1] == array2[num] && array[num - 1] < array[num]) 
                    || ((array2[num -1] == array2[num]) && (array[num - 1] == array[num])&&(GetCardShape(list[num-1]) > GetCardShape(list[num])))) //牌型不一样的时候应该换换位置
                {
                    int num2 = list[num - 1];
                    list[num - 1] = list[num];
                    list[num] = num2;
                    num2 = array2[num - 1];
                    array2[num - 1] = array2[num];
                    array2[num] = num2;
                    num2 = array[num - 1];
                    array[num - 1] = array[num];
                    array[num] = num2;
                    num = 0;
                }
                num++;
            }
            return list;
        }

        public int GetCardShape(int cardVule)
        {
            return (int)((cardVule >> 4) & 0xf);
        }

        public int GetCardNumber(int cardVule)
        {
            return (int)(cardVule & 0xf);
        }

        public void Makelvl(bool useNewlvl = false)
        {
            TutorialPlaySceneData mc = GetComponent<TutorialPlaySceneData>();
            int num = mc.bankerTrumpNumber;
            // 14 is folded to 1 so the level number stays within 1 to 13.
            if (num == 14)
            {
                num = 1;
            }
            // Holds the group for each shape; it stays 0 to 4 when useNewlvl is set or the order
            // shape is 0 or 1.
            byte[] array = new byte[] { 0, 1, 2, 3, 4 };
            if (!useNewlvl)
            {
                if (mc.m_OrderShape == 2 || mc.m_OrderShape == 3 || mc.m_OrderShape == 4)
                {
                    // Reorders groups around the order shape: shapes after it count up from 2, and
                    // shapes before it count down from 4. With order shape 3 the array becomes [0,
                    // 3, 4, 1, 2].
                    array[mc.m_OrderShape] = 1;
                    //从主花色后的花色
                    int i = mc.m_OrderShape + 1;
                    byte b = 2;
                    while (i <= 4)
                    {
                        array[i] = (byte)b;
                        i++;
                        b++;
                    }
                    //从主花色前的花色
                    i = mc.m_OrderShape - 1;
                    b = 4;
                    while (i >= 1)
                    {
                        array[i] = (byte)b;
                        i--;
                        b--;
                    }
                }
            }
            for (int i = 1; i < 5; i++) //花色1-4
            {
                for (int j = 1; j < 14; j++) //数字1-13
                {
                    // The order shape's own cards always get group 0, whatever the array holds.
                    if (i == mc.m_OrderShape)
                        m_lvlCard[i][j][1] = 0;
                    else
                        m_lvlCard[i][j][1] = (int)array[i];

                    // Ranks skip the level number, so the other twelve numbers run from 1 to 12.
                    // With trump 5, number 4 gets 3, 6 gets 4, 13 gets 11, and 1 gets 0, which the
                    // check below turns into 12. With trump 1, every rank is shifted up by one, so
                    // 2 gets 1 and 13 gets 12.
                    if (j < num)
                        m_lvlCard[i][j][0] = j - 1;
                    else
                        m_lvlCard[i][j][0] = j - 2;

                    if (num == 1)
                        m_lvlCard[i][j][0]++;
                    // The level card outranks every other card of its shape: it gets 14 in the
                    // order shape and 13 elsewhere, and it joins group 0.
                    if (j == num)
                    {
                        if (i == mc.m_OrderShape)
                            m_lvlCard[i][j][0] = 14;
                        else
                            m_lvlCard[i][j][0] = 13;

                        m_lvlCard[i][j][1] = 0;//主牌的特征
                    }

                    //解决级牌为2的时候所带来的B1问题
                    if (m_lvlCard[i][j][0] == 0)
                        m_lvlCard[i][j][0] = 12;
                }
            }

            // Jokers take the two ranks above the level cards: 14 and 15 when the order shape is
            // 0, where no level card reaches 14, and otherwise 15 and 16.
            if (mc.m_OrderShape == 0)
            {
                m_lvlCard[0][14][0] = 14;
                m_lvlCard[0][15][0] = 15;
            }
            else
            {
                m_lvlCard[0][14][0] = 15;
                m_lvlCard[0][15][0] = 16;
            }

            m_lvlCard[0][14][1] = m_lvlCard[0][15][1] = 0;//姑且认为是主牌的特征
        }

        /// <summary>
        /// Allocates every inner array, so the result can be indexed at once and starts
        /// zero-filled.
        /// </summary>
        public static class RectangularArrays
        {
            public static int[][] ReturnRectangularIntArray(int Size1, int Size2)
            {
                var newArray = new int[Size1][];
                for (int array1 = 0; array1 < Size1; array1++)
                {
                    newArray[array1] = new int[Size2];
                }

                return newArray;
            }
            public static int[][][] ReturnRectangularIntArray(int Size1, int Size2, int Size3)
            {
                var newArray = new int[Size1][][];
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
                var newArray = new byte[Size1][];
                for (int array1 = 0; array1 < Size1; array1++)
                {
                    newArray[array1] = new byte[Size2];
                }

                return newArray;
            }
        }
    }
}
