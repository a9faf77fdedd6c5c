using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// This is a singleton object that acts as a go-between for the registered environment configuration specifier.
    /// </summary>
    public class EnvironmentConfigurationSpecifier : ISpecifiesEnvironmentConfiguration
    {
        #region Singleton

        /// <summary>
        /// Created on first access. Lazy with its default mode is thread-safe, so all callers get
        /// the same instance.
        /// </summary>
        private static readonly Lazy<EnvironmentConfigurationSpecifier> instance =
            new Lazy<EnvironmentConfigurationSpecifier>(() => new EnvironmentConfigurationSpecifier());

        #endregion

        /// <summary>
        /// While this is null, every flag below reports false, so the flags can be read before
        /// registration.
        /// </summary>
        ISpecifiesEnvironmentConfiguration specifier;

        /// <summary>
        /// Gets the instance of the singleton.
        /// </summary>
        public static EnvironmentConfigurationSpecifier Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Registers the specifier that supplies the environment configuration.
        /// </summary>
        /// <param name="specifier"></param>
        public void RegisterSpecifier(ISpecifiesEnvironmentConfiguration specifier)
        {
            // Only one specifier may be registered. A second call trips the assert, and the
            // assignment still runs afterwards.
            PriroraAssert.Assert(this.specifier == null, "Provider already set.");
            this.specifier = specifier;
        }

        #region Private constructor so the singleton can't be instantiated otherwise

        /// <summary>
        /// The private constructor limits construction to the Lazy factory above.
        /// </summary>
        private EnvironmentConfigurationSpecifier()
        {
        }

        #endregion

        /// <summary>
        /// Specifies whether the metering is enabled.
        /// </summary>
        public bool MeteringIsEnabled => specifier != null && specifier.MeteringIsEnabled;

        /// <summary>
        /// Specifies whether heavyweight controller functionality is enabled.
        /// </summary>
        public bool HeavyweightController => specifier != null && specifier.HeavyweightController;

        /// <summary>
        /// Specifies whether to browse for SDPs or not
        /// </summary>
        public bool BrowseForSdps => specifier != null && specifier.BrowseForSdps;
    }
}
