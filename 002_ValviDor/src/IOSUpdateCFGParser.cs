/*
 * Parses an XML update configuration file into an UpdateCfg for iOS and logs the result. The
 * constructor stores the file path and creates an empty UpdateCfg. Each read of UpdateCFG runs
 * Parse again on that same instance. Parse takes only the first /LoggerSystem/Upgrade/IOS element:
 * thresholds, tip texts and titles, both version lists, the download URL and patch entries. Unlike
 * the Android parser, it reads no UpdateFromYYB element, and its log lines start with "Download".
 * Any exception makes the property return null.
 */
using System;
using System.Xml;
using System.Text.RegularExpressions;

public class IOSUpdateCFGParser
{
    /// <summary>
    /// Written in place by every parse; it is created only once, in the constructor.
    /// </summary>
    private UpdateCfg cfg;
    /// <summary>
    /// Handed directly to XmlDocument.Load, so it has to be the path of the XML file.
    /// </summary>
    private string path;

    public UpdateCfg UpdateCFG
    {
        get
        {
            // Returns null when Parse fails, leaving whatever Parse managed to write in the field.
            if (!Parse(path))
                return null;
            
            return cfg;
        }
    }

    public IOSUpdateCFGParser(string dir)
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
            // A null resolver keeps Load from fetching external DTDs or entities named in the
            // file.
            doc.XmlResolver = null;
            doc.Load(file);
            XmlElement rootElement = doc.DocumentElement;
            XmlNodeList nl = null;
            XmlNode n = null;
            XmlNodeList cnl = null;
            // The XPath is absolute. A file without this path gives an empty list: the loop body
            // is skipped, Print logs the defaults, and true is returned.
            nl = rootElement.SelectNodes("/LoggerSystem/Upgrade/IOS");
            if (nl != null)
            {                
                foreach (XmlNode xn in nl)
                {
                    n = xn.SelectSingleNode("Version");
                    if (n != null)
                    {
                        // A missing MiniVersion or CurrVersion attribute yields a null node, so
                        // .Value throws. The general catch then returns false; every attribute
                        // read below behaves the same way.
                        cfg.compelledUpdateThreshold = n.Attributes["MiniVersion"].Value;
                        cfg.alternativeUpdateThreshold = n.Attributes["CurrVersion"].Value;                        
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

                    // Each ver element's v attribute is added in document order. A ver element
                    // without v throws and fails the whole parse.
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
                        // Trimmed inner text is stored in apkURL, the same field the Android
                        // parser uses.
                        cfg.apkURL = n.InnerText.Trim();
                    }

                    n = xn.FirstChild;
                    // Scans every direct child for element names containing Patch plus three
                    // dot-separated numbers.
                    for (XmlNode i = n; i != null; i = i.NextSibling)
                    {
                        if (Regex.IsMatch(i.Name, @"Patch(\d+)\.(\d+)\.(\d+)"))
                        {
                            PatchConfig pc = new PatchConfig();
                            pc.URL = i.InnerText.Trim();
                            // For example, Patch2.0.1 becomes VER "2.0.1". A name such as
                            // Patch2.0.1b matches the first regex, but its VER fails the
                            // end-anchored second check, so it is not added. An entry with empty
                            // text is not added either.
                            pc.VER = i.Name.Substring("Patch".Length);
                            // Some efficency checking.
                            if (!String.IsNullOrEmpty(pc.URL) && Regex.IsMatch(pc.VER, @""+@"(\d+)\.(\d+)\.(\d+)" + "$"))
                                cfg.patches.Add(pc);
                        }
                    }
                    // Only the first IOS element is processed.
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
            // Malformed XML is logged here. Every other exception goes to the next handler, and
            // both paths return false.
            Logger.Log("Download XMLError" + e.ToString());
            return false;
        }
        catch (System.Exception e)
        {
        	
            Logger.Log("Download IOError" + e.ToString());
            return false;
        }

        return isSucc;
    }

    /// <summary>
    /// Logs each scalar field, then every patch's version and URL, then both version lists,
    /// skipping any list that is null.
    /// </summary>
    private void Print()
    {
        Logger.Log("Download IOS WhiteListCFG minVer:" + cfg.compelledUpdateThreshold);
        Logger.Log("Download IOS WhiteListCFG newVer:" + cfg.alternativeUpdateThreshold);
        Logger.Log("Download IOS WhiteListCFG apkURL:" + cfg.apkURL);
        Logger.Log("Download IOS WhiteListCFG alternativeTip:" + cfg.aUpdateTips);
        Logger.Log("Download IOS WhiteListCFG compelledTip:" + cfg.cUpdateTips);
        Logger.Log("Download IOS WhiteListCFG alternativeTitle:" + cfg.aUpdateTitle);
        Logger.Log("Download IOS WhiteListCFG compelledTitle:" + cfg.cUpdateTitle);
        if (cfg.patches != null)
        {
            foreach (PatchConfig pc in cfg.patches)
            {
                Logger.Log("Download IOS WhiteListCFG PATCH_VER:" + pc.VER);
                Logger.Log("Download IOS WhiteListCFG PATCH_URL:" + pc.URL);
            }
        }

        if (cfg.compelledUpdateList != null)
        {
            foreach (string s in cfg.compelledUpdateList)
            {
                Logger.Log("Download IOS WhiteListCFG CV:" + s);
            }
        }

        if (cfg.alternativeUpdateList != null)
        {
            foreach (string s in cfg.alternativeUpdateList)
            {
                Logger.Log("Download IOS WhiteListCFG AV:" + s);
            }
        }
    }
}
