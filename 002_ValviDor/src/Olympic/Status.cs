namespace Olympic
{
    /// <summary>
    /// State of a series game, cast from the server's iStatus. The numbers follow the game's
    /// lifecycle; no code fixes them, so the server stand-in uses these.
    /// </summary>
    public enum Status
    {
        Init = 0,
        NotStarted = 1,
        OpenForSignup = 2,
        OpenForEnter = 3,
        Running = 4,
        End = 5,
    }
}
