using System.Xml.Serialization;

/// <summary>
/// The broke-player shop (customize config 2), read like the other customize configs: an XML
/// &lt;BrokeShop&gt; with a &lt;marqueeText&gt; and &lt;BrokeShopSet&gt;&lt;item .../&gt;...&lt;/BrokeShopSet&gt;.
/// </summary>
[XmlRoot("BrokeShop")]
public class BrokeShopConfig
{
    [XmlElement("marqueeText")]
    public string marqueeText;

    [XmlArray("BrokeShopSet"), XmlArrayItem("item")]
    public BrokeShopItem[] BrokeShopSet;
}

/// <summary>
/// One offer: productNum beans (matched against a store row's Number text) for price diamonds,
/// instead of originalPrice; discount is the tag text.
/// </summary>
public class BrokeShopItem
{
    [XmlAttribute("productID")]
    public string productID;

    [XmlAttribute("productNum")]
    public string productNum;

    [XmlAttribute("price")]
    public string price;

    [XmlAttribute("originalPrice")]
    public string originalPrice;

    [XmlAttribute("discount")]
    public string discount;
}
