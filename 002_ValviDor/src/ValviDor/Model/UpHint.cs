/*
 * Compares card plays for a trump card game by packing each hand into bitmasks: group 0 collects
 * all trump cards and groups 1 to 4 the plain suits, with one bit per rank and separate masks for
 * singles and pairs. GetFormInfo splits the base cards into runs of consecutive pairs, longest
 * first, and GetFormInfoByFormat cuts runs of the same lengths out of another hand through
 * GetLevelByForm. CardsCompare2 then uses the first run's level to pick the stronger of two plays
 * and update its kill flags. CalculateLinkPair is the shared step that walks rank bits upward
 * while tracking the current run. The extracting methods clear bits from the CBitCards they
 * receive, so each instance serves one analysis.
 */
using UnityEngine;

namespace ValviDor.Model
{
    public class UpHint
    {
        /// <summary>
        /// Per-hand bitmasks indexed by group, 0 for trump cards and 1 to 4 for the suits; a rank
        /// sits in levelpair for two copies and in both masks for three.
        /// </summary>
        public class CBitCards
        {
            public int trumpshape;
            public int[] levelsingle = new int[5];
            public int[] levelpair = new int[5];
            public int trumpnumber = 0x2;
        }

        /// <summary>
        /// Rank bits rise with strength: bits 0 to 12 hold ranks 2 through A, bits 13 to 16 the
        /// trump-number card of suits 1 to 4, bit 17 the trump-number card of the trump suit, and
        /// bits 18 and 19 the small and big joker.
        /// </summary>
        public const int kLevel2 = 1;
        public const int kLevel3 = 2;
        public const int kLevel4 = 4;
        public const int kLevel5 = 8;
        public const int kLevel6 = 0x10;
        public const int kLevel7 = 0x20;
        public const int kLevel8 = 0x40;
        public const int kLevel9 = 0x80;
        public const int kLevel10 = 0x100;
        public const int kLevelJ = 0x200;
        public const int kLevelQ = 0x400;
        public const int kLevelK = 0x800;
        public const int kLevelA = 0x1000;
        public const int kLevelFlagSpade = 8192;
        public const int kLevelFlagHeart = 16384;
        public const int kLevelFlagClub = 32768;
        public const int kLevelFlagDiamond = 65536;
        public const int kLevelFlagMain = 131072;
        public const int kLevelJokerSmall = 262144;
        public const int kLevelJokerBig = 524288;

        /// <summary>
        /// Indexed by card number: 1 maps to the A bit, 2 to 13 to their rank bits, and 14 and 15
        /// to the jokers; index 0 yields no bit.
        /// </summary>
        public readonly int[] kLevelMap = new int[]
    {
      0,
      kLevelA,
      kLevel2,
      kLevel3,
      kLevel4,
      kLevel5,
      kLevel6,
      kLevel7,
      kLevel8,
      kLevel9,
      kLevel10,
      kLevelJ,
      kLevelQ,
      kLevelK,
      kLevelJokerSmall,
      kLevelJokerBig
    };

        public long kTrumpLevelShift = 16;
        public const int kMaxCountLinkedPair = 12;

        public UpHint()
        {
        }

        /// <summary>
        /// Decides whether compare_second beats compare_first, both judged against the form of
        /// compare_base, and returns the winning play. The first is kept unless the second fits the
        /// base form and its first run ranks strictly higher. b_curr_be_killed is latched into
        /// b_ever_be_killed before being recomputed.
        /// </summary>
        public UpCards CardsCompare2(UpCards compare_base, UpCards compare_first, UpCards compare_second, int trumpShape, int trumpNumber, ref bool b_curr_be_killed, ref bool b_ever_be_killed, ref bool b_be_double_killed)
        {
            CBitCards bitCards = new CBitCards();
            CBitCards bitCards2 = new CBitCards();
            CBitCards bitCards3 = new CBitCards();
            GenerateBitCards(compare_first, trumpShape, trumpNumber, ref bitCards);
            GenerateBitCards(compare_second, trumpShape, trumpNumber, ref bitCards2);
            GenerateBitCards(compare_base, trumpShape, trumpNumber, ref bitCards3);
            CardFormInfo cardFormInfo = new CardFormInfo();
            CardFormInfo cardFormInfo2 = new CardFormInfo();
            CardFormInfo cardFormInfo3 = new CardFormInfo();
            UpCards result = compare_first;
            // Decomposition clears the base's pair bits; bitCards3 is not read again afterwards.
            GetFormInfo(bitCards3, ref cardFormInfo);
            // If the second play cannot take the base form, the first is kept without being
            // analysed.
            if (GetFormInfoByFormat(cardFormInfo, bitCards2, cardFormInfo2))
            {
                GetFormInfoByFormat(cardFormInfo, bitCards, cardFormInfo3);
                // Only the level of the first, longest run is compared, and ties keep the first
                // play. Example: the base is a pair in one suit; the first holds a pair of K in
                // that suit at 2048 and the second a trump pair of 3s at 2 + 8192 = 8194, so the
                // second wins.
                if (cardFormInfo3.linkpair_level[0] < cardFormInfo2.linkpair_level[0])
                {
                    result = compare_second;
                }
            }
            bitCards3 = null;
            bitCards = null;
            bitCards2 = null;
            if (b_curr_be_killed)
            {
                b_ever_be_killed = true;
            }
            if (result == compare_second)
            {
                if (cardFormInfo3.formshape != 0 && cardFormInfo2.formshape == 0)
                {
                    // The second wins with trump-group cards over a plain-suit first: the current
                    // flag is set and the double flag cleared.
                    b_curr_be_killed = true;
                    b_be_double_killed = false;
                }
                else if (cardFormInfo3.formshape == 0 && cardFormInfo2.formshape == 0)
                {
                    // Both plays are trump-group: the current flag clears, and the double flag is
                    // set only if b_ever_be_killed is set.
                    b_curr_be_killed = false;
                    if (b_ever_be_killed)
                    {
                        b_be_double_killed = true;
                    }
                    else
                    {
                        b_be_double_killed = false;
                    }
                }
                else if (cardFormInfo3.formshape != 0 && cardFormInfo2.formshape != 0)
                {
                    // Both plays are plain-suit: both flags clear. A plain-suit second over a
                    // trump-group first leaves the current and double flags unchanged.
                    b_curr_be_killed = false;
                    b_be_double_killed = false;
                }
            }
            else
            {
                // The first play is kept, so both flags clear.
                b_curr_be_killed = false;
                b_be_double_killed = false;
            }
            return result;
        }
        /// <summary>
        /// formshape is the group index, or -1 for mixed groups. linkpair_count holds run lengths
        /// in extraction order, ending with a 0 or -1 terminator that count includes.
        /// linkpair_level is filled only by GetFormInfoByFormat.
        /// </summary>
        public class CardFormInfo
        {
            public int formshape;
            public int count;
            public int[] linkpair_count = new int[kMaxCountLinkedPair];
            public long[] linkpair_level = new long[kMaxCountLinkedPair];
        }

        /// <summary>
        /// Repeatedly pulls the longest pair run out of the cards. Example: pairs of 5, 6, 7 and 10
        /// in one suit plus a single give counts 3, 1, 0 and a count of 3; with no single, the last
        /// entry is -1.
        /// </summary>
        private void GetFormInfo(CBitCards cards, ref CardFormInfo card_info)
        {
            if (cards != null)
            {
                card_info.formshape = GetCardsKind(cards);
                if (card_info.formshape == -1)
                {
                    // Cards spanning several groups, or none at all, get a -1 marker, and count
                    // keeps its previous value.
                    card_info.linkpair_count[0] = -1;
                    card_info.linkpair_level[0] = -1L;
                }
                else
                {
                    int num = 0;
                    int num2 = -1;
                    while (true)
                    {
                        num2 = GetMaxCardFormAndExclude(ref cards, card_info.formshape);
                        card_info.linkpair_count[num] = num2;
                        num++;
                        if (num2 <= 0)
                        {
                            break;
                        }
                    }
                    card_info.count = num;
                }
            }
        }

        /// <summary>
        /// Fits cards to the base form: for each run length in base_info, in order, it takes the
        /// highest fitting run or card and stores its level, clearing what it took. Returns false
        /// when the cards' group differs from the base's and is not the trump group, or when a
        /// non-terminating entry finds nothing.
        /// </summary>
        public bool GetFormInfoByFormat(CardFormInfo base_info, CBitCards cards, CardFormInfo out_info)
        {
            if (base_info == null)
            {
                return false;
            }
            bool result = true;
            if (cards != null)
            {
                out_info.formshape = GetCardsKind(cards);
                int shape = -1;
                if (out_info.formshape == base_info.formshape)
                {
                    shape = base_info.formshape;
                }
                else
                {
                    // A base from another group can only be answered with trump cards; mixed cards
                    // (-1) are rejected here as well.
                    if (out_info.formshape != 0)
                    {
                        return false;
                    }
                    shape = out_info.formshape;
                }
                int num = 0;
                while (num < base_info.count)
                {
                    // level holds the wanted run length here; 0 or -1 asks GetLevelByForm for a
                    // single card.
                    int level = base_info.linkpair_count[num];
                    long levelByForm = GetLevelByForm(cards, shape, level);
                    out_info.linkpair_count[num] = base_info.linkpair_count[num];
                    out_info.linkpair_level[num] = levelByForm;
                    num++;
                    // num is advanced before this check, so a miss on the final terminator entry
                    // still leaves num equal to base_info.count.
                    if (levelByForm < 0L)
                    {
                        break;
                    }
                }
                out_info.count = num;
                if (num != base_info.count)
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the one group that holds any cards, or -1 when the cards are empty or span
        /// several groups.
        /// </summary>
        public int GetCardsKind(CBitCards cards)
        {
            if (cards == null)
            {
                return -1;
            }
            int kindCount = 0;
            int result = -1;
            for (int i = 0; i < 5; i++)
            {
                if (cards.levelsingle[i] > 0 || cards.levelpair[i] > 0)
                {
                    result = i;
                    kindCount++;
                }
            }
            if (kindCount != 1)
            {
                return -1;
            }
            return result;
        }

        /// <summary>
        /// Takes from one group the highest run of exactly formvalue consecutive pairs, or, for
        /// formvalue 0 or below, the highest single card. It clears what it took and returns the
        /// strength of the top card; -1 means nothing fits, and null cards give 0.
        /// </summary>
        public long GetLevelByForm(CBitCards cards, int formshape, int formvalue)
        {
            if (cards == null)
            {
                return 0L;
            }
            long num = -1L;
            int num2 = kLevelMap[cards.trumpnumber];
            int num3 = cards.levelpair[formshape];
            int num4 = cards.levelsingle[formshape];
            int num5 = 0;
            int num6 = 0;
            int num7 = 0;
            // Keeps a window of the last formvalue pairs of the current run while scanning upward,
            // so the window found last is the highest. Example: with trump number 2, pairs of 3, 4
            // and 5, and formvalue 2, the window is first 2|4 and then slides to 4|8, so the pairs
            // of 4 and 5 are taken and 8 is returned.
            if (formvalue > 0)
            {
                if (num3 > 0)
                {
                    bool flag = false;
                    for (int i = 1; i <= kLevelJokerBig; i <<= 1)
                    {
                        CalculateLinkPair(i, num3, num2, ref num5, ref num7, ref flag);
                        if (formvalue <= num5)
                        {
                            if (formvalue < num5)
                            {
                                num7 = RemoveLastBit(num7);
                                num5 = formvalue;
                            }
                            num6 = num7;
                            // Only bits that really hold a pair become the result, because the run
                            // can survive a skipped trump-rank bit or an absent suit flag.
                            if ((i & num3) > 0)
                            {
                                num = i;
                            }
                        }
                    }
                    // Clears the chosen window; with no fitting run the window is 0 and nothing
                    // changes.
                    cards.levelpair[formshape] &= (num6 ^ -1);
                }
            }
            else
            {
                // Single-card case: the highest pair bit is chosen unless a higher single exists.
                // The chosen bit is cleared from its mask, so taking a card from a pair removes
                // the whole pair.
                int num8 = 0;
                int num9 = 0;
                if (num3 > 0)
                {
                    for (int i = 1; i <= kLevelJokerBig; i <<= 1)
                    {
                        if ((num3 & i) > 0)
                        {
                            num = i;
                            num8 = i;
                        }
                    }
                }
                if (num4 > 0)
                {
                    for (int i = 1; i <= kLevelJokerBig; i <<= 1)
                    {
                        if ((num4 & i) > 0 && num < i)
                        {
                            num = i;
                            num9 = i;
                            num8 = 0;
                        }
                    }
                }
                cards.levelpair[formshape] &= (num8 ^ -1);
                cards.levelsingle[formshape] &= (num9 ^ -1);
            }
            // All four plain-suit trump-number cards rank equal.
            if (num >= 8192L && num <= 65536L)
            {
                num = 65536L;
            }
            // Trump-group results gain 8192 so they beat any plain-suit card. Example: a trump 3
            // gives 2 + 8192 = 8194, above a plain A at 4096.
            if (formshape == 0 && num > 0L)
            {
                num += 8192L;
            }
            return num;
        }

        /// <summary>
        /// Clears the lowest set bit below the big-joker bit; a mask without one is returned
        /// unchanged.
        /// </summary>
        private int RemoveLastBit(int mask)
        {
            for (int num = 1; num < kLevelJokerBig; num <<= 1)
            {
                if ((mask & num) > 0)
                {
                    mask &= (num ^ -1);
                    break;
                }
            }
            return mask;
        }

        /// <summary>
        /// Finds the longest pair run in basekind, clears it and returns its length. With no pairs
        /// it returns 0 if singles remain and -1 if the group is empty. Singles are never cleared,
        /// so once the pairs are used up every call returns 0, which ends the GetFormInfo loop.
        /// </summary>
        public int GetMaxCardFormAndExclude(ref CBitCards cards, int basekind)
        {
            if (basekind < 0)
            {
                return -1;
            }
            if (cards == null)
            {
                return -1;
            }
            int num = kLevelMap[cards.trumpnumber];
            int num2 = cards.levelpair[basekind];
            int num3 = cards.levelsingle[basekind];
            int num4 = -1;
            int num5 = 0;
            if (num2 > 0)
            {
                int num6 = 0;
                int num7 = 0;
                bool flag = false;
                for (int num8 = 1; num8 <= kLevelJokerBig; num8 <<= 1)
                {
                    CalculateLinkPair(num8, num2, num, ref num5, ref num7, ref flag);
                    // The strict comparison keeps the lowest of several equally long runs.
                    if (num4 < num5)
                    {
                        num4 = num5;
                        num6 = num7;
                    }
                }
                cards.levelpair[basekind] &= (num6 ^ -1);
            }
            else if (num3 > 0)
            {
                num4 = 0;
            }
            return num4;
        }

        /// <summary>
        /// Adds each card to the masks until the first null one. Trump-number cards, jokers and
        /// trump-suit cards go to group 0, and trump-number cards use their flag bits instead of
        /// their rank bit.
        /// </summary>
        public void GenerateBitCards(UpCards upcards, int trumpshape, int trumpnumber, ref CBitCards bitcards)
        {
            if (upcards == null || bitcards == null)
            {
                return;
            }
            bitcards.trumpnumber = trumpnumber;
            bitcards.trumpshape = trumpshape;
            for (int i = 0; i < upcards.Length(); i++)
            {
                UpCard cardbyIndex = upcards.GetCardbyIndex(i);
                if (cardbyIndex == null)
                {
                    break;
                }
                int num = cardbyIndex.m_Shape;
                int num2 = kLevelMap[cardbyIndex.m_Number];
                int num3 = num2;
                if (cardbyIndex.m_Number == trumpnumber)
                {
                    num = 0;
                    // A trump-number card of the trump suit gets the main flag; when trumpshape is
                    // 0, each one takes its own suit's flag.
                    if (cardbyIndex.m_Shape == trumpshape && trumpshape != 0)
                    {
                        num3 = kLevelFlagMain;
                    }
                    else
                    {
                        switch (cardbyIndex.m_Shape)
                        {
                            case 1:
                                num3 = kLevelFlagSpade;
                                break;
                            case 2:
                                num3 = kLevelFlagHeart;
                                break;
                            case 3:
                                num3 = kLevelFlagClub;
                                break;
                            case 4:
                                num3 = kLevelFlagDiamond;
                                break;
                        }
                    }
                }
                else if (cardbyIndex.m_Number == 14)
                {
                    num = 0;
                    num2 = kLevelJokerSmall;
                    num3 = num2;
                }
                else if (cardbyIndex.m_Number == 15)
                {
                    num = 0;
                    num2 = kLevelJokerBig;
                    num3 = num2;
                }
                else if (cardbyIndex.m_Shape == trumpshape)
                {
                    num = 0;
                }
                // A first copy sets the single bit and a second moves it to the pair bit; a third
                // sets the single bit again, and a fourth is absorbed into the existing pair.
                if ((bitcards.levelsingle[num] & num3) == 0)
                {
                    int[] array = bitcards.levelsingle;
                    int num4 = num;
                    array[num4] |= num3;
                }
                else
                {
                    int[] array = bitcards.levelpair;
                    int num5 = num;
                    array[num5] |= num3;
                    array = bitcards.levelsingle;
                    array[num] &= (num3 ^ -1);
                }
            }
        }
        /// <summary>
        /// Advances the current run by one rank bit. Callers invoke it for every bit from 1 to the
        /// big joker in order, carrying the three ref values between calls; deputyflag records that
        /// a plain-suit trump-number pair has been seen.
        /// </summary>
        public void CalculateLinkPair(int maskbit, int levelpair, int trumpnumlevel, ref int linkpaircount, ref int linkpairflag, ref bool deputyflag)
        {
            // The trump number's plain rank bit is skipped rather than breaking the run, because
            // those cards use flag bits. Example: with trump number 5, pairs of 4 and 6 form a run
            // of 2.
            if (maskbit <= kLevelA && maskbit != trumpnumlevel)
            {
                if ((levelpair & maskbit) > 0)
                {
                    linkpaircount++;
                    linkpairflag |= maskbit;
                }
                else
                {
                    linkpaircount = 0;
                    linkpairflag = 0;
                }
            }
            else if (maskbit >= kLevelFlagSpade && maskbit <= kLevelFlagDiamond)
            {
                // Only the first such pair links onto an A pair (a K pair when the trump number is
                // A); each later one restarts a run of 1, and a missing flag leaves the run alone.
                if ((maskbit & levelpair) > 0)
                {
                    bool flag = false;
                    if (trumpnumlevel == kLevelA)
                    {
                        flag = (((kLevelK & levelpair) > 0) ? true : false);
                    }
                    else
                    {
                        flag = (((kLevelA & levelpair) > 0) ? true : false);
                    }
                    if (!deputyflag && flag)
                    {
                        linkpaircount++;
                        linkpairflag |= maskbit;
                    }
                    else
                    {
                        linkpaircount = 1;
                        linkpairflag = maskbit;
                    }
                    deputyflag = true;
                }
            }
            else if (maskbit == kLevelFlagMain)
            {
                // The trump-suit trump-number pair extends the run only when a plain-suit
                // trump-number pair came before it.
                if ((maskbit & levelpair) > 0)
                {
                    if (deputyflag)
                    {
                        linkpaircount++;
                        linkpairflag |= maskbit;
                    }
                    else
                    {
                        linkpaircount = 1;
                        linkpairflag = maskbit;
                    }
                }
                else
                {
                    linkpaircount = 0;
                    linkpairflag = 0;
                }
            }
            else if (maskbit == kLevelJokerSmall)
            {
                // A small-joker pair extends the run and its absence resets it, so a big-joker
                // pair links only onto a small-joker pair.
                if ((maskbit & levelpair) > 0)
                {
                    linkpaircount++;
                    linkpairflag |= maskbit;
                }
                else
                {
                    linkpaircount = 0;
                    linkpairflag = 0;
                }
            }
            else if (maskbit == kLevelJokerBig && (maskbit & levelpair) > 0)
            {
                linkpaircount++;
                linkpairflag |= maskbit;
            }
        }
        /// <summary>
        /// Picks cards from my_cards in the group of force_cards, counting a pair as two cards. If
        /// that count is nonzero and no more than the forced count, every such card is selected and
        /// the count is returned. Otherwise, if the pair count is nonzero and no more than the
        /// forced pair count, only the pairs are selected and their number is returned. Failing
        /// both, nothing is selected and the card count is returned.
        /// </summary>
        public int ForceDealOutType(UpCards force_cards, UpCards my_cards, out UpCards select_cards, int trumpshape, int trumpnumber)
        {
            select_cards = new UpCards();
            CBitCards bitCards = new CBitCards();
            CBitCards bitCards2 = new CBitCards();
            GenerateBitCards(force_cards, trumpshape, trumpnumber, ref bitCards);
            GenerateBitCards(my_cards, trumpshape, trumpnumber, ref bitCards2);

            int cardsKind = GetCardsKind(bitCards);
            int bitsCount = GetBitsCount(bitCards.levelsingle[cardsKind]);
            int bitsCount2 = GetBitsCount(bitCards.levelpair[cardsKind]);
            // Example: a forced pair of 7s plus a single gives 1 + 2 × 1 = 3 cards.
            int num = bitsCount + 2 * bitsCount2;
            int bitsCount3 = GetBitsCount(bitCards2.levelsingle[cardsKind]);
            int bitsCount4 = GetBitsCount(bitCards2.levelpair[cardsKind]);
            int num2 = bitsCount3 + 2 * bitsCount4;
            int number = 0;
            int shape = 0;
            if (num2 > 0 && num2 <= num)
            {
                for (int i = 1; i <= kLevelJokerBig; i <<= 1)
                {
                    if ((i & bitCards2.levelpair[cardsKind]) > 0)
                    {
                        MapNumberAndShapeFromLevel(i, cardsKind, bitCards2.trumpnumber, bitCards2.trumpshape, ref shape, ref number);
                        select_cards.AddCard(number, shape, cardsKind);
                        select_cards.AddCard(number, shape, cardsKind);
                    }
                }
                for (int i = 1; i <= kLevelJokerBig; i <<= 1)
                {
                    if ((i & bitCards2.levelsingle[cardsKind]) > 0)
                    {
                        MapNumberAndShapeFromLevel(i, cardsKind, bitCards2.trumpnumber, bitCards2.trumpshape, ref shape, ref number);
                        select_cards.AddCard(number, shape, cardsKind);
                    }
                }
            }
            else if (bitsCount4 > 0 && bitsCount4 <= bitsCount2)
            {
                for (int i = 1; i <= kLevelJokerBig; i <<= 1)
                {
                    if ((i & bitCards2.levelpair[cardsKind]) > 0)
                    {
                        MapNumberAndShapeFromLevel(i, cardsKind, bitCards2.trumpnumber, bitCards2.trumpshape, ref shape, ref number);
                        select_cards.AddCard(number, shape, cardsKind);
                        select_cards.AddCard(number, shape, cardsKind);
                    }
                }
                num2 = bitsCount4;
            }
            return num2;
        }

        /// <summary>
        /// Counts set bits over 32 positions, bounded by kLevel7 (32); zero and negative inputs
        /// give 0.
        /// </summary>
        private int GetBitsCount(int num)
        {
            if (num > 0)
            {
                int num2 = 0;
                for (int i = 0; i < kLevel7; i++)
                {
                    if ((num & 1 << i) > 0)
                    {
                        num2++;
                    }
                }
                return num2;
            }
            return 0;
        }
        /// <summary>
        /// Reverses GenerateBitCards for one bit. Group 0 takes the trump suit and other groups
        /// keep their own; rank bits give numbers with A as 1, flag bits give the trump number with
        /// suit 1 to 4 or the trump suit, and the joker bits give 14 and 15 with shape 0. An
        /// unknown bit leaves number unchanged.
        /// </summary>
        public void MapNumberAndShapeFromLevel(int cardlevel, int cardkind, int trumpnumber, int trumpshape, ref int shape, ref int number)
        {
            if (cardkind == 0)
            {
                shape = trumpshape;
            }
            else
            {
                shape = cardkind;
            }
            switch (cardlevel)
            {
                case 1:
                    number = 2;
                    break;
                case 2:
                    number = 3;
                    break;
                case 4:
                    number = 4;
                    break;
                case 8:
                    number = 5;
                    break;
                case 16:
                    number = 6;
                    break;
                case 32:
                    number = 7;
                    break;
                case 64:
                    number = 8;
                    break;
                case 128:
                    number = 9;
                    break;
                case 256:
                    number = 10;
                    break;
                case 512:
                    number = 11;
                    break;
                case 1024:
                    number = 12;
                    break;
                case 2048:
                    number = 13;
                    break;
                case 4096:
                    number = 1;
                    break;
                case 8192:
                    number = trumpnumber;
                    shape = 1;
                    break;
                case 16384:
                    number = trumpnumber;
                    shape = 2;
                    break;
                case 32768:
                    number = trumpnumber;
                    shape = 3;
                    break;
                case 65536:
                    number = trumpnumber;
                    shape = 4;
                    break;
                case 131072:
                    number = trumpnumber;
                    shape = trumpshape;
                    break;
                case 262144:
                    number = 14;
                    shape = 0;
                    break;
                case 524288:
                    number = 15;
                    shape = 0;
                    break;
            }
        }
    }
}
