namespace PRIRORA.SolraLor.AllowedDevices
{
    using System;
    using System.Diagnostics;
    using NetworkTypes;
    using static NetworkTypes.LicenceManagerArgs.LicenceFeatures;
    using Severity;
    using UtilsLib;
    using Xml;

    /// <summary>
    /// Access and maintains all configuration relating to "allowed devices" feature (using the Allowed Devices Config file). This database provider is long-living, will persist until application ends.
    /// </summary>
    /// <remarks>This is a union of static methods and object state.</remarks>
    public class AllowedDevicesDatabase
    {
        #region Fields

        /// <summary>
        /// The name of the feature listed on the license table.
        /// </summary>
        public const string FeatureName = "Allowed Devices List";

        /// <summary>
        /// Namful static trace source to use to trace all emissions from this class.
        /// </summary>
        private static readonly SeverityTraceSource ClassTraceSource = new SeverityTraceSource(nameof(AllowedDevicesDatabase), SourceLevels.Information);

        /// <summary>
        /// The path to the allowed devices config file. This could be an empty path if the user's config folder is not accessible.
        /// </summary>
        private static readonly string ConfigurationDirectoryPath = SystemFilePaths.ConfigFileDir + @"\AllowedDevicesConfig.xml";

        /// <summary>
        /// The Id of the host represented by this enclosure.
        /// </summary>
        private static readonly HostID LocalHostID = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;

        /// <summary>
        /// Whether the feature is currently licensed.
        /// </summary>
        private bool m_isFeatureActive;

        /// <summary>
        /// Host reference.
        /// </summary>
        private IAllowedDevicesHost m_allowedDevicesHost;

        /// <summary>
        /// The allowed devices configuration (or null if unable to load from file initially).
        /// </summary>
        private readonly AllowedDevicesConfig m_allowedDevices;

        /// <summary>
        /// The user message reporter instance used to report warnings to the user.
        /// </summary>
        private IReportsUserMessages m_userMessageReporter;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AllowedDevicesDatabase"/> class.
        /// </summary>
        public AllowedDevicesDatabase()
        {
            // The loader returns null when the file is absent or cannot be read or deserialised.
            // m_allowedDevices then stays null, and while the feature is active that allows no
            // device at all.
            var xml = AllowedDevicesXmlFileLoader.Load(ConfigurationDirectoryPath);
            if (xml != null)
            {
                // TranslateXml can also return null, for a missing or unsupported version or no
                // AllowedDevices section. That leaves the same null state as a missing file.
                this.m_allowedDevices = AllowedDevicesXmlTranslatorStore.TranslateXml(xml);
            }

            // The handler only raises the event when the licence state actually flips, so repeated
            // licence notifications do not re-notify subscribers.
            LicensedFeaturesProviderRegistry.Instance.LicensedFeaturesChanged += this.OnLicensedFeaturesChanged;

            this.m_isFeatureActive = LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.AllowedDevices);

            // Inside the constructor the event cannot have subscribers yet and
            // m_userMessageReporter is still null.
            this.RaiseAllowedDevicesConfigurationChangedEvent();
        }

        #region Events and Delegates
        /// <summary>
        /// Raised each time m_isFeatureActive changes value, and once from the constructor.
        /// </summary>
        public event EventHandler FeatureActiveStateChangedEventHandler;
        #endregion Events and Delegates

        #region Properties
        public bool IsFeatureActive => this.m_isFeatureActive;
        #endregion

        #region Methods

        /// <summary>
        /// Subscribers are notified before the user warning is considered. The warning is re-sent
        /// on every raise while the feature is active and nothing is configured.
        /// </summary>
        private void RaiseAllowedDevicesConfigurationChangedEvent()
        {
            // Fire back to any subscribers
            FeatureActiveStateChangedEventHandler?.Invoke(this, EventArgs.Empty);
            this.GiveUserNotificationsIfNeeded();
        }

        /// <summary>
        /// Must be called once, before any call to IsAddressRestricted, which asserts that a host
        /// is registered.
        /// </summary>
        public void RegisterAllowedDevicesHost(IAllowedDevicesHost allowedDevicesHost)
        {
            PriroraAssert.Assert(this.m_allowedDevicesHost == null, $"{nameof(allowedDevicesHost)} already registered, this should only happen once.");

            this.m_allowedDevicesHost = allowedDevicesHost;
        }

        /// <summary>
        /// Until a reporter is registered, warnings are silently dropped by the null-conditional
        /// call.
        /// </summary>
        public void RegisterUserMessageReporter(IReportsUserMessages userMessageReporter)
        {
            PriroraAssert.Assert(this.m_userMessageReporter == null, $"{nameof(this.m_userMessageReporter)} already registered, this should only happen once.");

            this.m_userMessageReporter = userMessageReporter;
        }

        /// <summary>
        /// Inactive feature: every device is allowed. Active feature with no loaded configuration:
        /// no device is allowed.
        /// </summary>
        public bool IsDeviceAllowed(string deviceName)
        {
            if (!this.IsFeatureActive)
            {
                return true;
            }

            var isDeviceAllowed = this.m_allowedDevices?.ContainsAllowedDevice(deviceName);
            return isDeviceAllowed ?? false;
        }

        /// <summary>
        /// The order of checks matters. A device missing from the list is blocked on every address,
        /// but an allowed device is only blocked on the listed receive channels.
        /// </summary>
        public bool IsAddressRestricted(Address address)
        {
            PriroraAssert.Assert(this.m_allowedDevicesHost != null, $"{nameof(this.m_allowedDevicesHost)} is null, not registered yet.");

            if (!this.IsFeatureActive)
            {
                return false;
            }

            // Partial addresses and anything on the local host are never restricted.
            if (!address.IsFullyQualified || address.HostID == LocalHostID)
            {
                return false;
            }

            var deviceName = this.m_allowedDevicesHost.GetDeviceName(new HostID(address.Host));

            // If the device name is null then we have no data for this device.
            if (deviceName == null)
            {
                ClassTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Address {address} is not associated with any device known by the allowed devices host, therefore can't be restricted.");

                return false;
            }

            // Past this check m_allowedDevices is non-null, because a null configuration makes
            // IsDeviceAllowed return false.
            if (!this.IsDeviceAllowed(deviceName))
            {
                return true;
            }

            // Restrictions cover receive channels only, so sources of an allowed device pass.
            if (address.IsSource)
            {
                return false;
            }

            var restrictedChannelId = this.m_allowedDevicesHost.GetRestrictedChannelId(address);
            // RestrictedChannelId is a struct, so this is a field-by-field value comparison.
            if (restrictedChannelId.Equals(RestrictedChannelId.Invalid))
            {
                // This channel has no valid restricted channel id.
                return false;
            }

            return this.m_allowedDevices.IsChannelRestricted(deviceName, restrictedChannelId);
        }

        /// <summary>
        /// Handles any change to licensed features by checking if feature status has changed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event args.</param>
        private void OnLicensedFeaturesChanged(object sender, EventArgs args)
        {
            // Keeps the previous value so that only a real transition raises the event.
            var isFeatureCurrentlyEnabled = this.m_isFeatureActive;
            this.m_isFeatureActive = LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.AllowedDevices);

            if (this.m_isFeatureActive != isFeatureCurrentlyEnabled)
            {
                this.RaiseAllowedDevicesConfigurationChangedEvent();
            }
        }

        private void GiveUserNotificationsIfNeeded()
        {
            if (this.IsFeatureActive)
            {
                if (this.m_allowedDevices == null || !this.m_allowedDevices.AnyAllowedDevices())
                {
                    this.m_userMessageReporter?.SendMessage(new WarningMsgEventArgs($"{FeatureName} feature licensed, however no allowed devices are configured."));
                }
            }
        }

        #endregion
    }
}
