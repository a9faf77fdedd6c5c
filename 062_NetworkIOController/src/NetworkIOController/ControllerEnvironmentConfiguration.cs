/*
 * Fixed environment settings for the controller: metering on, heavyweight controller on and SDP
 * browsing off. The first two members are explicit, so they can be reached only through the
 * interface; BrowseForSdps is also public.
 */
using PRIRORA.TempestDante.IODevice;

namespace NetworkIOController
{
    sealed class ControllerEnvironmentConfiguration : ISpecifiesEnvironmentConfiguration
    {
        #region ISpecifiesEnvironmentConfiguration Members

        bool ISpecifiesEnvironmentConfiguration.MeteringIsEnabled { get { return true; } }

        bool ISpecifiesEnvironmentConfiguration.HeavyweightController { get { return true; } }

        public bool BrowseForSdps
        {
            get { return false; }
        }

        #endregion
    }
}
