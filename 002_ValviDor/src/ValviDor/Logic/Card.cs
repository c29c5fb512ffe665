namespace ValviDor.Logic
{
    /// <summary>
    /// A card as the rules see it: face, abstract suit, and Point, its rank inside that abstract
    /// suit, in the order CardDataLogic.Makelvl gives.
    /// </summary>
    public class Card
    {
        public readonly byte Shape;
        public readonly byte Number;

        public Card(Model.UpCard[] ucs, int index, AShape trumpShape, byte trumpPoint)
            : this(ucs[index].m_Shape << 4 | ucs[index].m_Number, trumpShape, trumpPoint)
        {
        }

        public Card(int code, AShape trumpShape, byte trumpPoint)
        {
            Shape = (byte)((code >> 4) & 0x0F);
            Number = (byte)(code & 0x0F);
            int kind;
            Point = Rank(Shape, Number, (int)trumpShape, trumpPoint, out kind);
            AShape = kind == 0 ? AShape.Trump : (AShape)kind;
        }

        public AShape AShape { get; private set; }

        public int Point { get; private set; }

        public int Code { get { return Shape << 4 | Number; } }

        public bool IdenticalTo(Card c)
        {
            return c != null && c.Shape == Shape && c.Number == Number;
        }

        public bool IdenticalTo(Model.UpCard uc)
        {
            return uc != null && uc.m_Shape == Shape && uc.m_Number == Number;
        }

        public override string ToString()
        {
            return Code.ToString("X2");
        }

        /// <summary>
        /// The trump rank as the table holds it (14 stands for the ace) turned into a card number.
        /// </summary>
        public static byte Level(int trumpNumber)
        {
            return (byte)(trumpNumber == 14 ? 1 : trumpNumber);
        }

        /// <summary>
        /// CardDataLogic.Makelvl for one card, with the trump suit and rank as parameters: returns
        /// the rank and gives the kind (0 trump, else the suit). Plain ranks run 1 (the 2) to 12
        /// (the ace) skipping the trump rank; trump-rank cards are 13, or 14 in the trump suit;
        /// jokers follow. A trump suit outside 1..4 means no suit is trump.
        /// </summary>
        public static int Rank(int shape, int number, int trumpShape, int trumpNumber, out int kind)
        {
            int k = Level(trumpNumber);
            bool suited = trumpShape >= 1 && trumpShape <= 4;
            if (shape == 0 || number > 13)
            {
                kind = 0;
                return number + (suited ? 1 : 0);
            }
            kind = shape == trumpShape ? 0 : shape;
            if (number == k)
            {
                kind = 0;
                return shape == trumpShape ? 14 : 13;
            }
            int rank = (number < k ? number - 1 : number - 2) + (k == 1 ? 1 : 0);
            return rank == 0 ? 12 : rank;
        }

        public static bool IsTrump(int shape, int number, int trumpShape, int trumpNumber)
        {
            int kind;
            Rank(shape, number, trumpShape, trumpNumber, out kind);
            return kind == 0;
        }
    }
}
