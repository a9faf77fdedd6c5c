/*
 * Holds one browsing option: whether to browse for SDPs, false unless set.
 */
namespace PRIRORA.DanteDotNet.Browsing
{
    public class BrowserConfig
    {
        private bool _browseForSdps;
        public BrowserConfig()
        {
        }

        public bool BrowseForSdps
        {
            get { return _browseForSdps; }
            set { _browseForSdps = value; }
        }
    }
}
