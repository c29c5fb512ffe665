namespace Lobby.Match
{
    /// <summary>
    /// Kind of a match in the match lobby. OLYMPIC_MATCH is another name for Olympic.
    /// </summary>
    public enum MatchType
    {
        Olympic = 0,
        Challenge = 1,
        OLYMPIC_MATCH = Olympic,
    }
}
