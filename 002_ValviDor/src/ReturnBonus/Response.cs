using System.Runtime.InteropServices;

namespace ReturnBonus
{
    /// <summary>
    /// Server replies of the return bonus.
    /// </summary>
    public static class Response
    {
        /// <summary>
        /// Reply to ReqReturnBonusReadTaskStatus (OnNotifyReturnBonusReadTaskStatus): result 0 is
        /// success; status holds one value per task (login, days one to three).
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
