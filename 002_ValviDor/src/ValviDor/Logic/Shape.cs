/*
 * Groups cards of one abstract shape into patterns (singles, pairs of identical cards and runs of
 * pairs) and picks which of its cards to play when following a led shape. Each constructor that
 * takes cards checks that they all share one AShape. The UpCard and int constructors sort the
 * cards with CardList.Sort before CardListToPatternList rebuilds Patterns from the ordered Card
 * list. Follow works on a copy of the shape: for each led pattern it asks FollowPatt for cards,
 * removes them, and rebuilds the patterns before moving on. The index helpers scan Patterns from
 * its end to feed FollowPatt's choices.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace ValviDor.Logic 
{
    public class Shape
    {
        /// <summary>
        /// Card holds the cards in their sorted order. Patterns is derived from Card and must be
        /// rebuilt whenever Card changes.
        /// </summary>
        public List<Card> Card;
        public List<Pattern> Patterns;

        #region constructors
        public Shape(AShape shape)
        {
            AShape = shape;
            Card = new List<Card>();
            Patterns = new List<Pattern>();
        }

        public Shape(Shape s)
        {
            // GetRange makes new lists holding the same Card and Pattern references. Removing
            // cards from the copy leaves this shape's lists untouched, but the objects themselves
            // are shared.
            AShape = s.AShape;
            Card = s.Card.GetRange(0, s.Card.Count);
            Patterns = s.Patterns.GetRange(0, s.Patterns.Count);
        }

        /**
         * Convert List<Card> to Shape
         * Require:
         * 1. identical abstract shape in all cards
         * 2. Sorted in SuitNo+Value
         */ 
        public Shape(List<Card> cards, int startFrom = 0, int selectCount = -1)
        {
            // A selectCount of 0 is rejected along with null or empty lists. A selectCount of -1
            // means "to the end": with 5 cards and startFrom 2, selectCount becomes 3 and indices
            // 2 to 4 are read.
            if (cards == null || cards.Count == 0 || selectCount == 0)
            {
                throw new ArgumentException("Card list is null");
            }
            if(selectCount == -1) selectCount = cards.Count - startFrom;
            AShape? aShapeNullable = null;
            Card = new List<Card>(selectCount);
            for (int i = startFrom; i < startFrom + selectCount; i++)
            {
                Card c = cards[i];
                // The first card fixes the shape, and any later card with a different AShape
                // throws.
                if(!aShapeNullable.HasValue)
                {
                    aShapeNullable = c.AShape;
                }else if(c.AShape != (AShape)aShapeNullable)
                {
                    throw new ArgumentException("Card with same abstract shape required.");
                }

                Card.Add(c);
            }
            AShape = (AShape)aShapeNullable;
            CardListToPatternList();
        }

        // startFrom: Starting index that the new Shape parse from, default = 0
        // selectCount: Amount of Card parse into new Shape, default = -1 = "to the end of the array"
        public Shape(Model.UpCard[] ucs, byte trumpShp, byte trumpPt, int startFrom = 0, int selectCount = -1)
        {
            if(trumpShp < 0 || trumpShp > 5) throw new ArgumentOutOfRangeException("Trump shape out of range");
            if(trumpPt < 1 || trumpPt > 13) throw new ArgumentOutOfRangeException("Trump point out of range");
            // The trump shape must be 0 to 5 and the trump point 1 to 13. The trump values are
            // passed to each Card, which uses them to set that card's AShape.
            if(ucs == null || ucs.Length == 0 || selectCount == 0) throw new ArgumentException("UpCard array is null");

            if(selectCount == -1) selectCount = ucs.Length - startFrom;
            AShape? aShapeNullable = null;
            Card = new List<Card>(selectCount);
            for(int i = startFrom; i < startFrom + selectCount; i++)
            {
                Card newC = new Card(ucs, i, (AShape)trumpShp, trumpPt);
                if(!aShapeNullable.HasValue)
                    aShapeNullable = newC.AShape;
                else if(newC.AShape != (AShape)aShapeNullable)
                    throw new ArgumentException("Card with same abstract shape required.");

                Card.Add(newC);
            }

            // Sorting is required here because CardListToPatternList pairs only adjacent identical
            // cards.
            CardList.Sort(Card);

            AShape = (AShape)aShapeNullable;
            CardListToPatternList();
        }

        public Shape(int[] ics, byte trumpShp, byte trumpPt)
        {
            if(trumpShp < 0 || trumpShp > 5) throw new ArgumentOutOfRangeException("Trump shape out of range");
            if(trumpPt < 1 || trumpPt > 13 ) throw new ArgumentOutOfRangeException("Trump point out of range");
            if(ics == null || ics.Length == 0) throw new ArgumentException("UpCard array is null");

            AShape? aShapeNullable = null;
            Card = new List<Card>(ics.Length);
            for(int i = 0; i < ics.Length; i++)
            {
                // Zero entries are skipped and build no card. If every entry is zero, the final
                // cast of the empty nullable throws InvalidOperationException.
                if(ics[i] == 0) continue;

                Card newC = new Card(ics[i], (AShape)trumpShp, trumpPt);
                if(!aShapeNullable.HasValue)
                    aShapeNullable = newC.AShape;
                else if(newC.AShape != (AShape)aShapeNullable)
                    throw new ArgumentException("Card with same abstract shape required.");

                Card.Add(newC);
            }

            CardList.Sort(Card);

            AShape = (AShape)aShapeNullable;
            CardListToPatternList();
        }
        #endregion

        #region properties
        public AShape AShape
        {
            get;
            private set;
        }

        public int CardCount { get { return Card.Count; } }
        #endregion

        #region public methods
        public List<Card> Follow(Shape leadShape)
        {
            // Both shapes must share an AShape. A shape with no more cards than the lead has no
            // choice to make, so it returns a copy of all its cards.
            if (AShape != leadShape.AShape)
            {
                throw new ArgumentException("Card with same shape required.");
            }

            if (CardCount <= leadShape.CardCount)
            {
                return Card.GetRange(0, Card.Count);
            }

            // Works on a copy so this shape keeps its cards. Rebuilding the patterns after each
            // removal keeps FollowPatt from choosing cards already taken for an earlier led
            // pattern.
            Shape theShape = new Shape(this);
            List<Card> cards = new List<Card>(leadShape.Card.Count);
            for (int i = 0; i < leadShape.Patterns.Count; i++)
            {
                Pattern p = leadShape.Patterns[i];
                List<Card> newC = theShape.FollowPatt(p);
                cards.AddRange(newC);
                theShape.Remove(newC);
                theShape.CardListToPatternList();
            }
            return cards;
        }

        public void Remove(Card card)
        {
            // Matches by reference, not value, so only the exact card object is removed, even when
            // an identical card sits in the list. A card that is not found is ignored.
            int d = Card.FindIndex(x => object.ReferenceEquals(card, x));
            if (d != -1)
            {
                Card.RemoveAt(d);
            }
        }

        public void Remove(List<Card> cards)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                Remove(cards[i]);
            }
        }

        /// <summary>
        /// Returns the first pattern in Patterns order that contains the card, and throws if none
        /// does.
        /// </summary>
        public Pattern GetPatternWithCard(Card c)
        {
            for (int i = 0; i < Patterns.Count; i++)
            {
                if (Patterns[i].Contains(c))
                {
                    return Patterns[i];
                }
            }
            throw new ArgumentException("No pattern contains specified card");
        }
        #endregion

        #region private method
        /**
         * If the shape cannot follow patt, return one max pattern that have not larger suit.
         */
        private List<Card> FollowPatt(Pattern patt)
        {
            List<Card> cards;
            // First choice: the last pattern with at least as many cards as the led pattern, from
            // which its least N cards are taken.
            int index = LongerPattWithLeastHighHandIndex(patt);
            if (index != -1)
            {
                Pattern cp = Patterns[index];
                cards = cp.GetLeastNCards(patt.Card.Count);
            }
            else
            {
                // Otherwise the cards are assembled greedily. The code takes from the last tractor
                // in a working list, or from the last single when no tractor is left, up to the
                // number still needed, and drops each used pattern. For example, with 4 cards
                // needed and a 2-card tractor plus two singles, it takes 2, then 1, then 1.
                // Running out of candidates throws.
                if (patt.IsSingle()) throw new InvalidOperationException();
                cards = new List<Card>(patt.Card.Count);
                List<Pattern> curPatts = Patterns.GetRange(0, Patterns.Count);
                int found = patt.Card.Count;
                while (found > 0)
                {
                    int ind = TractorWithLeastHighHandIndex(curPatts);
                    if (ind == -1)
                    {
                        ind = SingleWithLeastHighHandIndex(curPatts);
                    }
                    if (ind == -1)
                    {
                        throw new InvalidOperationException();
                    }

                    Pattern cp = curPatts[ind];
                    int take = Math.Min(found, cp.Card.Count);
                    cards.AddRange(cp.GetLeastNCards(take));
                    curPatts.RemoveAt(ind);
                    found -= take;
                }
            }
            return cards;
        }

        private void CardListToPatternList()
        {
            // Walks the sorted cards, turning each run of two identical neighbours into a pair
            // (PairCount 1) and any other card into a single.
            int size = Card.Count;
            List<Pattern> newPatt = new List<Pattern>(size);
            int i = 0;
            Pattern curPatt = new Pattern();
            Pattern pair = new Pattern();
            while (i < Card.Count)
            {
                // pair is reused between iterations and cleared here. That is why it is replaced
                // with a new Pattern after being stored directly into newPatt, and why curPatt is
                // copied into a fresh object via ReplaceWith.
                pair.Clear();
                pair.Card.Add(Card[i]);
                if (i + 1 < Card.Count && Card[i].IdenticalTo(Card[i + 1]))
                {
                    pair.PairCount = 1;
                    pair.Card.Add(Card[i + 1]);
                    i += 2;
                }
                else
                {
                    pair.PairCount = 0;
                    i += 1;
                }
                if (curPatt.IsNone())
                {
                    curPatt.ReplaceWith(pair);
                }
                else if (pair.IsPair() && curPatt.IsTractor()
                    && pair.HeadPoint == curPatt.TailPoint - 1)
                {
                    // Extends a tractor when the next pair's head is one point below the tractor's
                    // tail. For example, after a 7-7 that counts as a tractor, a 6-6 pair is
                    // appended and PairCount rises to 2.
                    curPatt.Card.Add(pair.Card[0]);
                    curPatt.Card.Add(pair.Card[1]);
                    curPatt.PairCount++;
                }
                else if (pair.IsPair() && curPatt.IsTractor()
                    && pair.HeadPoint == curPatt.TailPoint)
                {
                    // A pair at the same point as the tractor's tail is stored on its own, and the
                    // current tractor stays open for further pairs.
                    newPatt.Add(pair);
                    pair = new Pattern();
                }
                else
                {
                    // Anything else closes the current pattern and starts a new one from this pair
                    // or single.
                    newPatt.Add(curPatt);
                    curPatt = new Pattern();
                    curPatt.ReplaceWith(pair);
                }
            }

            if (!curPatt.IsNone())
            {
                newPatt.Add(curPatt);
                curPatt = null;
            }

            // Sorting by high hand fixes the order that the index helpers below rely on when they
            // scan from the end.
            ValviDor.Logic.Patterns.SortByHighhand(newPatt);
            Patterns = newPatt;
        }

        public int LongerPattWithLeastHighHandIndex(Pattern p)
        {
            // Returns the last pattern whose card count reaches the led pattern's count, or -1 if
            // none does.
            for (int i = Patterns.Count - 1; i >= 0; i--)
            {
                if (Patterns[i].Card.Count >= p.Card.Count)
                {
                    Console.WriteLine(string.Format("LPW: selected #{0}", i));
                    return i;
                }
            }
            return -1;
        }

        public int TractorWithLeastHighHandIndex(List<Pattern> patts = null)
        {
            // With no list given, Patterns is searched. FollowPatt passes its shrinking working
            // list instead. Returns the last tractor index, or -1.
            if(patts == null) patts = Patterns;

            for (int i = patts.Count - 1; i >= 0; i--)
            {
                if (patts[i].IsTractor())
                {
                    return i;
                }
            }
            return -1;
        }

        public int SingleWithLeastHighHandIndex(List<Pattern> patts = null)
        {
            // Same backward search as the tractor helper, but for single cards. Returns -1 when no
            // single is left.
            if(patts == null) patts = Patterns;

            for (int i = patts.Count - 1; i >= 0; i--)
            {
                if (patts[i].IsSingle())
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }
}
