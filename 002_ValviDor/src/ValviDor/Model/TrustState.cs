namespace ValviDor.Model
{
    /// <summary>Auto-play (trust) state: sent as chBTrust, and the server's non-zero chBTrust means on.</summary>
    public enum TrustState
    {
        TRUST_OFF = 0,
        TRUST_ON = 1,
    }
}
