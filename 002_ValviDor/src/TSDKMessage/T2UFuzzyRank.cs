using System.Runtime.InteropServices;

namespace TSDKMessage
{
    /// <summary>Reply to U2T_FUZZY_RANK: result 0 means percent is the share of players beaten.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct T2UFuzzyRank
    {
        public int result;
        public int percent;
    }
}
