/*
 * Maps access-level names to per-feature enable flags, and maps each AccessControlledFeature to
 * its display text. The static constructor builds an all-false map and an all-true map from every
 * enum value. Admin and Default share the all-true map, Operator shares the all-false map, and
 * Senior Operator has its own fixed table. GetAccessLevelFeatures returns these shared static
 * dictionaries themselves, while GetProductFeatureList returns a fresh copy of the display-text
 * table. GetAccessControlledFeature turns display text back into the enum value for the
 * string-based check in AccessControlLevelValues.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    ///     The possible Access Control Features that can be enabled/disabled at access control levels
    /// </summary>
    public sealed class AccessControlFeatures 
    {
        /// <summary>
        /// GetAccessLevelFeatures matches these level names exactly and case-sensitively; the value
        /// of SeniorOperator contains a space.
        /// </summary>
        public const string Admin = "Admin";
        public const string Default = "Default";
        public const string SeniorOperator = "Senior Operator";
        public const string Operator = "Operator";

        /// <summary>
        /// Display text for each feature. GetAccessControlledFeature compares input against these
        /// strings ordinally, so editing one changes which input string resolves.
        /// </summary>
        private static readonly IDictionary<AccessControlledFeature,string> s_allAccessControllableFeatures = 
            new Dictionary<AccessControlledFeature, string>
                {
                    { AccessControlledFeature.TemplateManagerMode, "Template Manager Mode" },
                    { AccessControlledFeature.RoutingPhysicalView, "Routing Physical View" },
                    { AccessControlledFeature.RoutingAccess, "Routing Access" },
                    { AccessControlledFeature.SystemTime, "System Time Update" },
                    { AccessControlledFeature.OptionsNetworkIpSetup, "Options - Network IP Setup" },
                    { AccessControlledFeature.OptionsDormantSurfaceModeConfig, "Options - Dormant Surface Mode Config" },
                    { AccessControlledFeature.ConsoleConfiguration, "Console Configuration" },
                    { AccessControlledFeature.IoManagement, "IO Management" },
                    { AccessControlledFeature.ConfigLoadExport, "Config Import/Export" },
                    { AccessControlledFeature.OptionsPa, "Options - PA" },
                    { AccessControlledFeature.ServicePages, "Service Pages" },
                    { AccessControlledFeature.EventManager, "Event Manager" },
                    { AccessControlledFeature.MeterBridgeConfig, "Meter Bridge Config" },
                    { AccessControlledFeature.MonitorSetup, "Monitoring" },
                    { AccessControlledFeature.LoadWithoutExternalRoutes, "Load Without External Routes" },
                    { AccessControlledFeature.LoadWithOwnershipOverride, "Load With Ownership Override" },
                    { AccessControlledFeature.PatchRouting, "Patch Manager"},
                    { AccessControlledFeature.OptionsDanteDomainManagerConfig, "Options - Dante Domain Manager Config" }
                };

        /// <summary>
        /// Fixed flags for Senior Operator. Of the listed entries, only RoutingAccess,
        /// ConsoleConfiguration, LoadWithoutExternalRoutes and LoadWithOwnershipOverride are true.
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_seniorOperatorLevelFeatures =
            new Dictionary<AccessControlledFeature, bool>
            {
                { AccessControlledFeature.TemplateManagerMode, false },
                { AccessControlledFeature.RoutingPhysicalView, false },
                { AccessControlledFeature.RoutingAccess, true },
                { AccessControlledFeature.SystemTime, false },
                { AccessControlledFeature.OptionsNetworkIpSetup, false },
                { AccessControlledFeature.OptionsDormantSurfaceModeConfig, false },
                { AccessControlledFeature.ConsoleConfiguration, true },
                { AccessControlledFeature.IoManagement, false },
                { AccessControlledFeature.ConfigLoadExport, false },
                { AccessControlledFeature.OptionsPa, false },
                { AccessControlledFeature.ServicePages, false },
                { AccessControlledFeature.EventManager, false },
                { AccessControlledFeature.MeterBridgeConfig, false },
                { AccessControlledFeature.MonitorSetup, false },
                { AccessControlledFeature.LoadWithoutExternalRoutes, true },
                { AccessControlledFeature.LoadWithOwnershipOverride, true },
                { AccessControlledFeature.PatchRouting, false },
                { AccessControlledFeature.OptionsDanteDomainManagerConfig, false }
            };

        /// <summary>
        /// The static constructor fills this with false for every enum value. It is also returned
        /// for Operator, for unmatched names, and by AllAccessLevelFeatures.
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_allAccessControlFeaturesDisabled =
            new Dictionary<AccessControlledFeature, bool>();

        /// <summary>
        /// Filled with true for every enum value; Default points at this same instance.
        /// </summary>
        private static readonly Dictionary<AccessControlledFeature, bool> s_adminLevelFeatures =
            new Dictionary<AccessControlledFeature, bool>();

        private static readonly Dictionary<AccessControlledFeature, bool> s_defaultLevelFeatures;

        private static readonly Dictionary<AccessControlledFeature, bool> s_operatorLevelFeatures;

        /// <summary>
        /// Enum.GetValues drives both maps, so a new enum member is added automatically as disabled
        /// for Operator and enabled for Admin and Default.
        /// </summary>
        static AccessControlFeatures()
        {
            foreach (var feature in Enum.GetValues(typeof(AccessControlledFeature)))
            {
                var  accessControlledFeature = (AccessControlledFeature) feature;
                s_allAccessControlFeaturesDisabled.Add(accessControlledFeature, false);
                s_adminLevelFeatures.Add(accessControlledFeature, true);
            }

            // This assigns the reference, not a copy, so a change to either map shows up in both.
            s_defaultLevelFeatures = s_adminLevelFeatures; // all features enabled by default

            // We grey out all available features if operator logs on
            s_operatorLevelFeatures = s_allAccessControlFeaturesDisabled;
        }

        /// <summary>
        /// The Guid is parsed from the braced hexadecimal format on each read, so every read
        /// returns an equal, newly built value.
        /// </summary>
        public static Guid AdminId => new Guid("{ 0xbea1966b, 0x158f, 0x479d, { 0xa4, 0x3b, 0xdb, 0x8d, 0x35, 0x91, 0xe1, 0x17 } }");
        public static Guid DefaultId => new Guid("{ 0xfe36f32d, 0x98be, 0x4141, { 0x8f, 0xef, 0xcc, 0x66, 0x49, 0x1, 0xbd, 0xde } }");

        /// <summary>
        /// Returns the shared static dictionary, not a copy, so a caller that edits it changes the
        /// flags that every later caller sees for that level.
        /// </summary>
        public static IDictionary<AccessControlledFeature, bool> GetAccessLevelFeatures(string accessName)
        {
            switch (accessName)
            {
                case Admin:
                    return s_adminLevelFeatures;
                case Default:
                    return s_defaultLevelFeatures;
                case SeniorOperator:
                    return s_seniorOperatorLevelFeatures;
                case Operator:
                    return s_operatorLevelFeatures;
            }

            // Any name not matched above, including null, falls through to the all-disabled map.
            return s_allAccessControlFeaturesDisabled;
        }

        public static IDictionary<AccessControlledFeature, bool> AllAccessLevelFeatures =>
            s_allAccessControlFeaturesDisabled;

        public static IDictionary<AccessControlledFeature, string> GetProductFeatureList()
        {
            // NOTE: that we deliberately provide a deep copy of the features collection to prevent modification of this slow changing core state
            return new Dictionary<AccessControlledFeature, string>(s_allAccessControllableFeatures);
        }

        /// <summary>
        /// Returns true and the enum value for an exact ordinal match on display text. For example,
        /// "Patch Manager" gives PatchRouting, while "patch manager" returns false.
        /// </summary>
        public static bool GetAccessControlledFeature( string feature, out AccessControlledFeature accessControlledFeature )
        {
            // The out value must be set on every path. On a false return it stays
            // ConfigLoadExport, so callers must check the result rather than the out value.
            accessControlledFeature = AccessControlledFeature.ConfigLoadExport;
            var value = GetProductFeatureList().FirstOrDefault(f => f.Value.Equals( feature, StringComparison.Ordinal ));
            // On a miss, FirstOrDefault returns the default pair, whose Value is null. Every real
            // entry has non-null text, so comparing with default separates a hit from a miss.
            if (!Equals( value, default(KeyValuePair<AccessControlledFeature, string>) ))
            {
                accessControlledFeature = value.Key;
                return true;
            }

            return false;
        }
    }
}
