namespace ValviDor.Exchange
{
    /// <summary>
    /// UpdateNotice's label spacing, under the name the exchange notice popup looks for.
    /// </summary>
    public class LabelAutoSpacing : UpdateNotice.LabelAutoSpacing
    {
    }
}
