namespace ValviDor
{
    /// <summary>
    /// Local seats as isUserExit indexes. McLeft and MyRight are seats 1 and 3, McSelf and Opposite
    /// seats 0 and 2, as in PlaySceneData's own check of the same condition.
    /// </summary>
    public static class Seat
    {
        public const int McSelf = 0;
        public const int McLeft = 1;
        public const int Opposite = 2;
        public const int MyRight = 3;
    }
}
