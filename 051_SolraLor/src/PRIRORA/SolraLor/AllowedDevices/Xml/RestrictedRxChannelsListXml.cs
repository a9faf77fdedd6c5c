namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// XML implementation of the RestrictedRxChannele lisxt in the Allowed Devices configuration file. The list can
    /// contain both ranges of channels and individual channels.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "RestrictedRxChannelsList")]
    public class RestrictedRxChannelsListXml
    {
        public RestrictedRxChannelsListXml()
        {
            
        }

        /// <summary>
        /// XmlElement on a list reads repeated Range and Channel elements directly, without a
        /// wrapper. Both kinds may be mixed, and duplicates collapse later into a set.
        /// </summary>
        [XmlElement("Range")]
        public List<ChannelRangeXml> Ranges { get; set; }

        [XmlElement("Channel")]
        public List<Int32> Channels { get; set; }
    }
}
