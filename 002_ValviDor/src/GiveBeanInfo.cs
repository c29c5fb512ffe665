/// <summary>
/// Plain data holder with public name, avarturl, uin and openID fields.
/// </summary>
public class GiveBeanInfo
{
    public string name;
    public string avarturl;

    /// <summary>
    /// 送豆子人的信息
    /// </summary>
    public uint uin;
    public string openID;
}
