using System;
using System.Collections.Generic;

namespace Ver
{
    /// <summary>
    /// A set of version ranges from config text: comma-separated items, each "*" (any version), a
    /// single version ("2.9.23"), or an inclusive range "low-high" where either end may be left
    /// out ("2.9.0-", "-2.9.23"). Whitespace around items is ignored. Malformed text (null, an
    /// empty item, a bad version) throws.
    /// </summary>
    public class Ranges
    {
        private readonly List<Ver0[]> ranges = new List<Ver0[]>();

        /// <summary>
        /// No ranges: no version is in.
        /// </summary>
        public Ranges()
        {
        }

        public Ranges(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            foreach (string raw in text.Split(','))
            {
                string item = raw.Trim();
                if (item == "*")
                {
                    ranges.Add(new Ver0[] { null, null });
                    continue;
                }
                int dash = item.IndexOf('-');
                if (dash < 0)
                {
                    var single = new Ver0(item);
                    ranges.Add(new Ver0[] { single, single });
                    continue;
                }
                string low = item.Substring(0, dash).Trim();
                string high = item.Substring(dash + 1).Trim();
                if (low.Length == 0 && high.Length == 0)
                {
                    throw new FormatException("Version range \"" + item + "\" has no end.");
                }
                ranges.Add(new Ver0[] { low.Length > 0 ? new Ver0(low) : null, high.Length > 0 ? new Ver0(high) : null });
            }
        }

        public bool In(Ver version)
        {
            foreach (Ver0[] range in ranges)
            {
                if ((range[0] == null || version >= range[0]) && (range[1] == null || version <= range[1]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
