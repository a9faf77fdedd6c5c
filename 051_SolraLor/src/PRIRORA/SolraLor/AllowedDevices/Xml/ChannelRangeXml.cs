namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// XML implementation of a channel range section in the Allowed Devices configuration file.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ChannelRange")]
    public class ChannelRangeXml
    {
        /// <summary>
        /// Both ends are inclusive: Start 3, End 5 restricts 3, 4 and 5. An end below the start
        /// restricts only the start channel.
        /// </summary>
        public ChannelRangeXml()
        {
            
        }

        /// <summary>
        /// The first channel index which is restricted.
        /// </summary>
        public int StartChannel { get; set; }

        /// <summary>
        /// The last channel index which is restricted.
        /// </summary>
        public int EndChannel { get; set; }
    }
}
