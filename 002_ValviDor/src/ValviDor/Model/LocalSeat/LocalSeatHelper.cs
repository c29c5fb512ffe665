namespace ValviDor.Model.LocalSeat
{
    /// <summary> Some helpful methods about local seat. </summary>
    public static class LocalSeatHelper
    {
        public static bool IsMe(this int localSeat)
        {
            return localSeat == (int)LocalSeat.Me;
        }

        /// <summary>
        /// Me and Opposite count as one side, as in a partnership game.
        /// </summary>
        public static bool IsOurSide(this int localSeat)
        {
            return localSeat == (int)LocalSeat.Me || localSeat == (int)LocalSeat.Opposite;
        }


        /// <summary>
        /// 下家.
        /// </summary>
        /// <returns>localSeat's next seat.</returns>
        public static int NextSeat(this int localSeat)
        {
            return NextSeat(localSeat, 1);
        }

        /// <returns> lcoalSeat's next N seat</returns>
        public static int NextSeat(this int lcoalSeat, int offset)
        {
            // Seats run 0..3. Adding 4 keeps the value non-negative for offsets up to 4: seat 0,
            // offset 1 gives (0+4-1)%4 = 3, so "next" counts down.
            return (lcoalSeat + 4 - offset) % 4;
        }
    }
}
