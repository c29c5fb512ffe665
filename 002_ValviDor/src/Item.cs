/// <summary>
/// Kinds of items a player can own or receive.
/// </summary>
public static class Item
{
    /// <summary>
    /// NotSpecified must stay 0: default(Type) means "not known yet".
    /// </summary>
    public enum Type
    {
        NotSpecified = 0,
        Bean,
        Diamond,
        Gift,
        Tool,
        Ticket,
        ExchangeTicket,
        Other,
    }
}
