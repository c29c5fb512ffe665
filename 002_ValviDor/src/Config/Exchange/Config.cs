/*
 * Maps an exchange configuration XML document onto objects for XmlSerializer. A Root holds an
 * Entries list of Entry items, whose values come from element attributes, plus Notice and
 * Available sections that each wrap an Android child element.
 */
using System;
using System.Xml.Serialization;

namespace Config.Exchange
{
    public class Available
    {
        [XmlElement("Android")]
        public CfgTextOnly VersionsText;
    }

    public class Notice
    {
        [XmlElement("Android")]
        public CfgTextOnly NoticeText;
    }

    public class Entry
    {
        [XmlAttribute("id")]
        public int ID { get ; set; }

        [XmlAttribute("type")]
        public int Type { get; set; }

        [XmlAttribute("useitemid")]
        public int UseItemID { get; set; }

        [XmlAttribute("useitemcount")]
        public int UseItemCount { get; set; }

        [XmlAttribute("getitemname")]
        public string GetItemName { get; set; }

        [XmlAttribute("getitemicon")]
        public string GetItemIcon { get; set; }

        [XmlAttribute("matchSeriesId")]
        public int MatchSeriesID { get; set; }
    }

    public class Root
    {
        /// <summary>
        /// Read from an Entries wrapper element, with one Entry child element for each array item.
        /// </summary>
        [XmlArrayItem("Entry")]
        [XmlArray("Entries")]
        public Entry[] Entries { get; set; }

        [XmlElement("Notice")]
        public Notice Notice { get; set; }

        [XmlElement("Available")]
        public Available Available { get; set; }
    }
}
