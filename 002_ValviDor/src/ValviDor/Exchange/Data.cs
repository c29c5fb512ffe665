namespace ValviDor.Exchange
{
    /// <summary>
    /// The player's exchange contact details, as the adapter last read or saved them.
    /// </summary>
    public static class Data
    {
        public static PersonalInfo Info { get; set; }
    }
}
