using System;

namespace ValviDor.Exchange
{
    public static class Available
    {
        /// <summary>
        /// Exchange is offered only when the fixed client version "2.9.23" falls inside the
        /// configured version ranges; a missing config or an unparsable range counts as
        /// unavailable.
        /// </summary>
        public static bool Is()
        {
            try
            {
                var storeConfig = ConfigProvider.Instance.GetConfig<StoreConfig>();
                var versionRangeString = storeConfig.Exchange.Available.VersionsText.Text;
                var versionRange = new Ver.Ranges(versionRangeString);
                var currentVersion = new Ver.Ver("2.9.23");
                if (!versionRange.In(currentVersion))
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
