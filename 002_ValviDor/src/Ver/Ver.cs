namespace Ver
{
    /// <summary>
    /// A client version as the config's version ranges name it; parsed and compared as Ver0.
    /// </summary>
    public class Ver : Ver0
    {
        public Ver(string text) : base(text)
        {
        }
    }
}
