namespace PRIRORA.TalbeVik
{
    using PRIRORA.Options;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Defines the supported hardware platforms.
    /// </summary>
    public enum HardwarePlatform
    {
        /// <summary>
        /// Default value indicating that it has not been set.
        /// </summary>
        Unknown,

        /// <summary>
        /// A generic PC.
        /// </summary>
        PC,

        /// <summary>
        /// A Tempest MeterBridge.
        /// </summary>
        TempestMeterBridge,

        /// <summary>
        /// A Tempest Control Surface.
        /// </summary>
        TempestConsole
    }

    /// <summary>
    /// Defines the supported software platforms.
    /// </summary>
    public enum SoftwarePlatform
    {
        /// <summary>
        /// Default value indicating that it has not been set.
        /// </summary>
        Unknown,

        /// <summary>
        /// Genric Windows.
        /// </summary>
        Windows,

        /// <summary>
        /// Windows embedded.
        /// </summary>
        WindowsEmbedded,

        /// <summary>
        /// The Mac OS X operating system.
        /// </summary>
        MacOsx
    }

    /// <summary>
    /// Static helper class for process initialisation and controls what
    /// configuration is loaded and allows access to the build defines.
    /// </summary>
    public static class ProcessUtil
    {
        private static HardwarePlatform m_hardwarePlatform;
        private static SoftwarePlatform m_softwarePlatform;

        static ProcessUtil()
        {
            // Tool and test builds are fixed as Windows on a PC here. Other builds stay Unknown
            // until set or until InitFromProductHardwarePlatform runs.
            if (Options.IsDanteControllerFamily ||
                Options.IsNetworkIoUpdaterFamily ||
                Options.IsXlDeskFirmwareUpdaterFamily ||
                Options.IsExercisesFamily ||
                Options.IsGroupSnoopFamily ||
                Options.IsDanteDotNetTestFamily ||
                Options.IsDanteUpdateTestFamily ||
                Options.IsATestHarness)
            {
                SetHardwarePlatform(HardwarePlatform.PC);
                SetSoftwarePlatform(SoftwarePlatform.Windows);
            }
        }

        /// <summary>
        /// Gets the hardware platform.
        /// </summary>
        /// <value>
        /// The hardware platform.
        /// </value>
        public static HardwarePlatform HardwarePlatform
        {
            get { return m_hardwarePlatform; }

            private set { m_hardwarePlatform = value; }
        }

        /// <summary>
        /// Sets the hardware platform.
        /// </summary>
        /// <param name="hardwarePlatform">The hardware platform.</param>
        public static void SetHardwarePlatform(HardwarePlatform hardwarePlatform)
        {
            HardwarePlatform = hardwarePlatform;
        }

        /// <summary>
        /// Gets the software platform.
        /// </summary>
        /// <value>
        /// The software platform.
        /// </value>
        public static SoftwarePlatform SoftwarePlatform
        {
            get { return m_softwarePlatform; }

            private set { m_softwarePlatform = value; }
        }

        /// <summary>
        /// Gets the software platform string helper.
        /// </summary>
        public static string SoftwarePlatformString
        {
            get { return SoftwarePlatform.ToString(); }
        }

        /// <summary>
        /// Sets the software platform.
        /// </summary>
        /// <param name="softwarePlatform">The software platform.</param>
        public static void SetSoftwarePlatform(SoftwarePlatform softwarePlatform)
        {
            SoftwarePlatform = softwarePlatform;
        }

        /// <summary>
        /// Inits from product hardware platform.
        /// </summary>
        /// <param name="productPlatform">The product platform.</param>
        public static void InitFromProductHardwarePlatform(string productPlatform)
        {
            // The match is a case-insensitive substring test, and "console" is checked first. So
            // "Console-PC" maps to a console, and a name with both "console" and "meterbridge"
            // maps to the meter bridge.
            if (productPlatform.IndexOf("console", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                if (productPlatform.IndexOf("meterbridge", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    SetHardwarePlatform(HardwarePlatform.TempestMeterBridge);
                }
                else
                {
                    SetHardwarePlatform(HardwarePlatform.TempestConsole);
                }

                SetSoftwarePlatform(SoftwarePlatform.WindowsEmbedded);
            }
            else if (productPlatform.IndexOf("pc", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                SetHardwarePlatform(HardwarePlatform.PC);
                SetSoftwarePlatform(SoftwarePlatform.Windows);
            }

            // A name matching neither "console" nor "pc" sets nothing, so these asserts fire
            // unless the static constructor or an earlier call already set both platforms.
            PriroraAssert.Assert(HardwarePlatform != HardwarePlatform.Unknown, "Unable to infer the hardware platform.");

            PriroraAssert.Assert(SoftwarePlatform != SoftwarePlatform.Unknown, "Unable to infer the software platform.");
        }
    }
}
