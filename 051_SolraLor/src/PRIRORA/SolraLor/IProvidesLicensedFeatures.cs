namespace PRIRORA.SolraLor
{
    using System;
    using static NetworkTypes.LicenceManagerArgs.LicenceFeatures;

    /// <summary>
    /// Provides licensed features.
    /// </summary>
    public interface IProvidesLicensedFeatures
    {
        /// <summary>
        /// Indicates whether a feature has been licensed.
        /// </summary>
        /// <param name="feature">The feature to test for licensing.</param>
        /// <returns><see langword="true"/> if <paramref name="feature"/> is licensed; <see langword="false"/> otherwise.</returns>
        bool IsFeatureLicensed(LicensedFeature feature);

        /// <summary>
        /// Event that gets raised when the license changes.
        /// </summary>
        event EventHandler LicensedFeaturesChanged;
    }
}
