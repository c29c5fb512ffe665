using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Function switches of the <iosfunction> element, one attribute each: share="0" turns sharing off.
/// A function with no attribute, or no loaded config, stays enabled.
/// </summary>
public class IOSFunctionConfig
{
    [XmlAnyAttribute]
    public XmlAttribute[] Switches { get; set; }

    public static bool Enabled(string name)
    {
        IOSPrivateConfig config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        if (config == null || config.IOSFunction == null || config.IOSFunction.Switches == null)
        {
            return true;
        }
        foreach (XmlAttribute attribute in config.IOSFunction.Switches)
        {
            if (attribute.Name == name)
            {
                return attribute.Value != "0";
            }
        }
        return true;
    }
}
