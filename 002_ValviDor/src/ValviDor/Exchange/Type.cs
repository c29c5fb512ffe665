namespace ValviDor.Exchange
{
    /// <summary>
    /// What an exchange entry gives (Config.Exchange.Entry.Type). The numbers are chosen here, as
    /// no code fixes them; 0 is left for an entry without a type.
    /// </summary>
    public enum Type
    {
        MobilePhoneBalance = 1,
        QB = 2,
        Parcel = 3,
    }
}
