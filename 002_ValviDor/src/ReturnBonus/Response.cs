using System.Runtime.InteropServices;

namespace ReturnBonus
{
    /// <summary>
    /// Server replies of the return bonus; result 0 is success in each.
    /// </summary>
    public static class Response
    {
        /// <summary>
        /// Reply to ReqReturnBonusCheck: result 0 when the player comes back after leaveDays days
        /// away and has a return bonus; any other result means there is none.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Check
        {
            public int result;
            public int leaveDays;
        }

        /// <summary>
        /// Reply to ReqReturnBonusReadConfigValues: the bonus of each task (login, days one to
        /// three) and the games a day the day tasks require.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ConfigValues
        {
            public int result;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] bonusAmount;
            public int requiredGamesPerDay;
        }

        /// <summary>
        /// Reply to ReqReturnBonusReadTaskStatus (OnNotifyReturnBonusReadTaskStatus): status holds
        /// one value per task (login, days one to three).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Status
        {
            public int result;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] status;
        }
    }
}
