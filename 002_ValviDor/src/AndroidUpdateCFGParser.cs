/*
 * Parses an XML update configuration file into an UpdateCfg for Android and logs what it read. The
 * constructor only stores the file path and creates an empty UpdateCfg. Each read of UpdateCFG
 * runs Parse again, writing into that same instance. Parse reads only the first
 * /LoggerSystem/Upgrade/Android element: thresholds, the YYB flag, tip texts and titles, both
 * version lists, the download URL and patch entries. It then calls Print. Any exception during
 * loading or reading makes the property return null.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;

public class AndroidUpdateCFGParser
{
    /// <summary>
    /// Filled in place by Parse. It is created once in the constructor, so every parse writes into
    /// this same object.
    /// </summary>
    private UpdateCfg cfg;
    /// <summary>
    /// Passed unchanged to XmlDocument.Load, so it must name the XML file itself.
    /// </summary>
    private string path;

    public UpdateCfg UpdateCFG
    {
        get
        {
            // A failed parse returns null here, even though the field may already hold values
            // written before the failure.
            if (!Parse(path))
                return null;
            
            return cfg;
        }
    }

    public AndroidUpdateCFGParser(string dir)
    {
        path = dir;
        cfg = new UpdateCfg();
    }

    private bool Parse(string file)
    {
        bool isSucc = true;
        try
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            doc.XmlResolver = null;
            doc.Load(file);
            XmlElement rootElement = doc.DocumentElement;
            XmlNodeList nl = null;
            XmlNode n = null;
            XmlNodeList cnl = null;
            // The XPath is absolute, so it is matched from the document root. If the file lacks
            // this path, the list is empty and the loop never runs. Print then logs the untouched
            // defaults and Parse still returns true.
            nl = rootElement.SelectNodes("/LoggerSystem/Upgrade/Android");
            if (nl != null)
            {                
                foreach (XmlNode xn in nl)
                {
                    n = xn.SelectSingleNode("Version");
                    if (n != null)
                    {
                        // The Attributes indexer gives null for a missing attribute, so .Value
                        // throws here. The general catch then makes Parse return false. The same
                        // holds for every attribute read in this method.
                        cfg.compelledUpdateThreshold = n.Attributes["MiniVersion"].Value;
                        cfg.alternativeUpdateThreshold = n.Attributes["CurrVersion"].Value;
                    }
                    
                    n = xn.SelectSingleNode("UpdateFromYYB");
                    if (n != null)
                    {
                        cfg.cUpdateFromYYB = n.Attributes["ifUpdateFromYYB"].Value;
                    }
                    
                    n = xn.SelectSingleNode("CanUpdateDesc");
                    if (n != null)
                    {
                        cfg.aUpdateTips = n.Attributes["Value"].Value;
                        cfg.aUpdateTitle = n.Attributes["Title"].Value;
                    }
                    n = xn.SelectSingleNode("MustUpdateDesc");
                    if (n != null)
                    {
                        cfg.cUpdateTips = n.Attributes["Value"].Value;
                        cfg.cUpdateTitle = n.Attributes["Title"].Value;
                    }

                    // Appends each ver child's v attribute in document order. For example, two ver
                    // elements with v="1.0.1" and v="1.0.2" add two entries.
                    cnl = xn.SelectNodes("VersionGroup/ver");
                    if (cnl != null)
                    {
                        foreach (XmlNode cxn in cnl)
                        {
                            string s = cxn.Attributes["v"].Value;
                            cfg.compelledUpdateList.Add(s);
                        }
                    }

                    cnl = xn.SelectNodes("AlternativeGroup/ver");
                    if (cnl != null)
                    {
                        foreach (XmlNode cxn in cnl)
                        {
                            string s = cxn.Attributes["v"].Value;
                            cfg.alternativeUpdateList.Add(s);
                        }
                    }
                    n = xn.SelectSingleNode("UpdateURL");
                    if (n != null)
                    {
                        // Surrounding whitespace inside the element is stripped from the URL.
                        cfg.apkURL = n.InnerText.Trim();
                    }

                    // Walks every direct child of the Android element, keeping those whose name
                    // holds Patch followed by three dot-separated numbers.
                    n = xn.FirstChild;
                    for (XmlNode i = n; i != null; i = i.NextSibling)
                    {
                        if (Regex.IsMatch(i.Name, @"Patch(\d+)\.(\d+)\.(\d+)"))
                        {
                            PatchConfig pc = new PatchConfig();
                            pc.URL = i.InnerText.Trim();
                            // Element Patch1.2.3 gives VER "1.2.3". Patch1.2.3x passes the first,
                            // unanchored regex, but its VER "1.2.3x" fails the second, which
                            // requires the digits to end the string. So that entry is dropped, as
                            // is any entry with empty text.
                            pc.VER = i.Name.Substring("Patch".Length);
                            // Some efficency checking.
                            if (!String.IsNullOrEmpty(pc.URL) && Regex.IsMatch(pc.VER, @""+@"(\d+)\.(\d+)\.(\d+)" + "$"))
                                cfg.patches.Add(pc);
                        }
                    }
                    // Stops after the first Android element; any later ones are never read.
                    break;
                }
                Print();
            }
            else
            {
                isSucc = false;
            }                                                                      	
        }
        catch (XmlException e)
        {
            // Malformed XML lands here, and other failures land in the general handler below. Both
            // log and return false without rethrowing.
            Logger.Log("UpdateApp XMLError" + e.ToString());
            return false;
        }
        catch (System.Exception e)
        {
        	
            Logger.Log("UpdateApp IOError" + e.ToString());
            return false;
        }

        return isSucc;
    }

    /// <summary>
    /// Logs each scalar field on its own line, then one line per patch and per version-list entry.
    /// Any list that is null is skipped.
    /// </summary>
    private void Print()
    {
        Logger.Log("UpdateApp Android WhiteListCFG minVer:" + cfg.compelledUpdateThreshold);
        Logger.Log("UpdateApp Android WhiteListCFG newVer:" + cfg.alternativeUpdateThreshold);
        Logger.Log("UpdateApp Android WhiteListCFG apkURL:" + cfg.apkURL);
        Logger.Log("UpdateApp Android WhiteListCFG alternativeTip:" + cfg.aUpdateTips);
        Logger.Log("UpdateApp Android WhiteListCFG compelledTip:" + cfg.cUpdateTips);
        Logger.Log("UpdateApp Android WhiteListCFG alternativeTitle:" + cfg.aUpdateTitle);
        Logger.Log("UpdateApp Android WhiteListCFG compelledTitle:" + cfg.cUpdateTitle);
        if (cfg.patches != null)
        {
            foreach (PatchConfig pc in cfg.patches)
            {
                Logger.Log("UpdateApp Android WhiteListCFG PATCH_VER:" + pc.VER);
                Logger.Log("UpdateApp Android WhiteListCFG PATCH_URL:" + pc.URL);
            }
        }

        if (cfg.compelledUpdateList != null)
        {
            foreach (string s in cfg.compelledUpdateList)
            {
                Logger.Log("UpdateApp Android WhiteListCFG CV:" + s);
            }
        }

        if (cfg.alternativeUpdateList != null)
        {
            foreach (string s in cfg.alternativeUpdateList)
            {
                Logger.Log("UpdateApp Android WhiteListCFG AV:" + s);
            }
        }
    }
}
