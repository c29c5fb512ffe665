namespace ValviDor.Model.LocalSeat
{
    /// <summary>Local seats: 0 right (下家), 1 me, 2 left, 3 opposite (partner).</summary>
    public enum LocalSeat
    {
        Me = 1,
        Opposite = 3,
    }
}
