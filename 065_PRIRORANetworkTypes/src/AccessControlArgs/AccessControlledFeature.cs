/*
 * Lists the features that access control can gate. Each member is written to and read from XML by
 * the string in its XmlEnum attribute, not by its member name, so changing an attribute string
 * breaks the reading of XML that has already been stored. Renaming a member leaves that XML
 * unchanged.
 */
using System;
using System.Xml.Serialization;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    /// <summary>
    /// No values are set explicitly, so members are numbered 0 upward in declaration order. New
    /// members belong at the end, because inserting one would shift the numbers stored by binary
    /// serialization.
    /// </summary>
    [Serializable]
    public enum AccessControlledFeature
    {
        [XmlEnum("TemplateManagerMode")]
        TemplateManagerMode,
        [XmlEnum("RoutingPhysicalView")]
        RoutingPhysicalView,
        [XmlEnum("RoutingAccess")]
        RoutingAccess,
        [XmlEnum("SystemTime")]
        SystemTime,
        [XmlEnum("OptionsNetworkIpSetup")]
        OptionsNetworkIpSetup,
        [XmlEnum("ConsoleConfiguration")]
        ConsoleConfiguration,
        [XmlEnum("IoManagement")]
        IoManagement,
        [XmlEnum("ConfigLoadExport")]
        ConfigLoadExport,
        [XmlEnum("OptionsPa")]
        OptionsPa,
        [XmlEnum("ServicePages")]
        ServicePages,
        [XmlEnum("EventManager")]
        EventManager,
        [XmlEnum("MeterBridgeConfig")]
        MeterBridgeConfig,
        [XmlEnum("MonitorSetup")]
        MonitorSetup,
        [XmlEnum("LoadWithoutExternalRoutes")]
        LoadWithoutExternalRoutes,
        /// <summary>
        /// The XML name differs from the member name: PatchRouting is written as
        /// "LoadRecallableRouting".
        /// </summary>
        [XmlEnum("LoadRecallableRouting")]
        PatchRouting,
        [XmlEnum("OptionsDormantSurfaceModeConfig")]
        OptionsDormantSurfaceModeConfig,
        [XmlEnum("OptionsDanteDomainManagerConfig")]
        OptionsDanteDomainManagerConfig,                //5.3.0
        [XmlEnum("LoadWithOwnershipOverride")]
        LoadWithOwnershipOverride,                      //9.9.4
    }
}
