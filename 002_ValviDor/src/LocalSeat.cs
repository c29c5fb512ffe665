/// <summary>
/// Local seat names for the global-namespace MainGameViewController parts, where a using directive
/// can't bring in the ValviDor.Model.LocalSeat namespace.
/// </summary>
public static class LocalSeat
{
    public const int SELF = (int)ValviDor.Model.LocalSeat.LocalSeat.Me;

    public static class LocalSeatHelper
    {
        public static bool IsOurSide(int localSeat) { return ValviDor.Model.LocalSeat.LocalSeatHelper.IsOurSide(localSeat); }
        public static int NextSeat(int localSeat) { return ValviDor.Model.LocalSeat.LocalSeatHelper.NextSeat(localSeat); }
        public static int NextSeat(int localSeat, int offset) { return ValviDor.Model.LocalSeat.LocalSeatHelper.NextSeat(localSeat, offset); }
    }
}
