using System.Collections.Generic;

namespace ValviDor.Logic
{
    /// <summary>
    /// A group of cards of one abstract suit played together: a single, a pair, or linked pairs
    /// (a tractor; one pair counts as the shortest one). Cards are held from high to low.
    /// </summary>
    public class Pattern
    {
        public List<Card> Card = new List<Card>();
        public int PairCount;

        public int HeadPoint { get { return Card[0].Point; } }

        public int TailPoint { get { return Card[Card.Count - 1].Point; } }

        public void Clear()
        {
            Card.Clear();
            PairCount = 0;
        }

        public bool IsNone()
        {
            return Card.Count == 0;
        }

        public bool IsSingle()
        {
            return Card.Count == 1;
        }

        public bool IsPair()
        {
            return PairCount == 1 && Card.Count == 2;
        }

        public bool IsTractor()
        {
            return PairCount >= 1 && Card.Count == 2 * PairCount;
        }

        /// <summary>
        /// Copies p's cards into this pattern; the list object itself is kept.
        /// </summary>
        public void ReplaceWith(Pattern p)
        {
            Card.Clear();
            Card.AddRange(p.Card);
            PairCount = p.PairCount;
        }

        public bool Contains(Card c)
        {
            return Card.Exists(x => object.ReferenceEquals(x, c));
        }

        public List<Card> GetLeastNCards(int n)
        {
            return Card.GetRange(Card.Count - n, n);
        }
    }

    public static class CardList
    {
        /// <summary>
        /// Orders by abstract suit (trump last), then rank from high to low, then suit, so that
        /// identical cards sit next to each other.
        /// </summary>
        public static void Sort(List<Card> cards)
        {
            cards.Sort((a, b) => a.AShape != b.AShape ? a.AShape.CompareTo(b.AShape)
                : a.Point != b.Point ? b.Point.CompareTo(a.Point)
                : a.Shape.CompareTo(b.Shape));
        }
    }

    public static class Patterns
    {
        /// <summary>
        /// Orders from the strongest hand to the weakest: more pairs first, then more cards, then
        /// the higher head. Equal patterns keep their order.
        /// </summary>
        public static void SortByHighhand(List<Pattern> patterns)
        {
            var sorted = new List<Pattern>(patterns);
            sorted.Sort((a, b) =>
            {
                int c = b.PairCount.CompareTo(a.PairCount);
                if (c == 0) c = b.Card.Count.CompareTo(a.Card.Count);
                if (c == 0) c = b.HeadPoint.CompareTo(a.HeadPoint);
                return c != 0 ? c : patterns.IndexOf(a).CompareTo(patterns.IndexOf(b));
            });
            patterns.Clear();
            patterns.AddRange(sorted);
        }
    }
}
