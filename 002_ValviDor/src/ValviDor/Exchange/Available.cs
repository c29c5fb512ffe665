using System;

namespace ValviDor.Exchange
{
    public static class Available
    {
        /// <summary>
        /// Exchange is offered only when the running client version falls inside the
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
                var currentVersion = new Ver.Ver(CurrentBundleVersion.VERSION);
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
