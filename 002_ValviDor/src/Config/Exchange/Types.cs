namespace Config.Exchange
{
    /// <summary>
    /// Entry.Type values, for switch cases on the int.
    /// </summary>
    public static class Types
    {
        public const int TYPE_PHONE = (int)ValviDor.Exchange.Type.MobilePhoneBalance;
        public const int TYPE_QQ = (int)ValviDor.Exchange.Type.QB;
        public const int TYPE_DELIVERY = (int)ValviDor.Exchange.Type.Parcel;
    }
}
