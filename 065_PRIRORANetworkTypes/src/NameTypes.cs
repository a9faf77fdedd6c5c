/*
 * Defines the name payloads for named items: a long name with its edit status, a display form that
 * adds a short name and format text, a set request, and a channel display form that picks one of
 * several label sources. NameValueEventArgs has value equality in which the name matters only when
 * the status is not Default. The other name types here declare no Equals of their own. Apart from
 * the format text and the channel labels, fields are readonly and are filled by constructors or by
 * the serializers.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using ProtoBuf;
// ReSharper disable CheckNamespace
namespace PRIRORA.NetworkTypes
// ReSharper restore CheckNamespace
{
    public class NameValuePrepareEventArgs : PrepareEventArgs
    {
        /// <summary>
        /// With only a private constructor, no code outside this class can create an instance.
        /// </summary>
        private NameValuePrepareEventArgs() { /* Not for instantiating */ }
    }

    [ProtoContract, DataContract]
    public class NameValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private readonly NameEditStatus m_longNameEditStatus;
        [ProtoMember(3), DataMember]
        private readonly string m_longName = "";

        public NameValueEventArgs() { /* Required by ProtoBuf.Net */ }

        /// <summary>
        /// Copies nameToClone and replaces only the parts passed in; a null argument keeps the
        /// source value, so this constructor cannot set the name to null. For example, new
        /// NameValueEventArgs(source, longName: "Mix") keeps the source status and takes the new
        /// name.
        /// </summary>
        public NameValueEventArgs(NameValueEventArgs nameToClone, NameEditStatus? longNameEditStatus = null, string longName = null)
        {
            m_longNameEditStatus = longNameEditStatus.HasValue ? longNameEditStatus.Value : nameToClone.m_longNameEditStatus;
            m_longName = longName ?? nameToClone.m_longName;
        }

        public NameValueEventArgs(NameEditStatus longNameEditStatus, string longName)
        {
            m_longNameEditStatus = longNameEditStatus;
            m_longName = longName;
        }

        public NameEditStatus LongNameEditStatus { get { return m_longNameEditStatus; } }
        public string LongName { get { return m_longName; } }

        public bool Equals(NameValueEventArgs other)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;
            // When the status is Default the names are ignored, so two Default instances with
            // different names are equal. Otherwise m_longName must be non-null, or the call
            // throws.
            return m_longNameEditStatus == other.m_longNameEditStatus &&
                (m_longNameEditStatus == NameEditStatus.Default || m_longName.Equals(other.m_longName, StringComparison.Ordinal));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            return Equals(obj as NameValueEventArgs);
        }

        public override int GetHashCode()
        {
            var hashCode = m_longNameEditStatus.GetHashCode();
            // Skipping the name for Default mirrors Equals, so instances that Equals treats as
            // equal hash the same.
            if (m_longNameEditStatus != NameEditStatus.Default)
                hashCode = hashCode ^ m_longName.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            var returnString = new StringBuilder(base.ToString());
            returnString.Append(" \n");
            // Produces the base text, a newline, then a line such as Long: Status=<status>:
            // "<name>" followed by a space and a newline.
            returnString.Append("Long: Status=").Append(m_longNameEditStatus).Append(": \"").Append(m_longName).Append("\" \n");
            return returnString.ToString();
        }

        public override string ToDisplayString() { return m_longName; }
    }

    /// <summary>
    /// ProtoInclude tag 100 lets the channel subclass travel under this contract; after
    /// construction only FormatCompString can change.
    /// </summary>
    [ProtoContract, ProtoInclude(100, typeof(ChannelNameOptionDisplayValueEventArgs)), DataContract]
    public class NameDisplayValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private readonly NameEditStatus m_longNameEditStatus;
        [ProtoMember(2), DataMember]
        private readonly NameEditStatus m_shortNameEditStatus;
        [ProtoMember(3), DataMember]
        private readonly string m_longName = "";
        [ProtoMember(4), DataMember]
        private readonly string m_shortName = "";
        /// <summary>
        /// No constructor takes this value; callers set it after building the object, and it starts
        /// empty.
        /// </summary>
        [ProtoMember(5), DataMember]
        private string m_formatCompString = "";

        public NameDisplayValueEventArgs() { /* Required by ProtoBuf.Net */ }

        public NameDisplayValueEventArgs(NameEditStatus longNameEditStatus, string longName, NameEditStatus shortNameEditStatus,
            string shortName)
        {
            m_longNameEditStatus = longNameEditStatus;
            m_longName = longName;
            m_shortNameEditStatus = shortNameEditStatus;
            m_shortName = shortName;
        }

        public NameEditStatus LongNameEditStatus { get { return m_longNameEditStatus; } }

        public NameEditStatus ShortNameEditStatus { get { return NameEditStatus.Default; } } // we don't support short names anymore

        public string LongName { get { return m_longName; } }

        public string ShortName { get { return m_shortName; } }

        public string FormatCompString
        {
            get { return m_formatCompString; }
            set { m_formatCompString = value; }
        }

        public override string ToString()
        {
            var returnString = new StringBuilder(base.ToString());
            returnString.Append(" \n");
            returnString.Append("Long: Status=").Append(m_longNameEditStatus).Append(": \"").Append(m_longName).Append("\" \n");
            returnString.Append("Short: Status=").Append(ShortNameEditStatus).Append(": \"").Append(m_shortName).Append("\" \n"); // we don't support short names anymore
            returnString.Append("FormatComponent: \"").Append(m_formatCompString).Append("\"");
            return returnString.ToString();
        }

        public override string ToDisplayString() { return m_longName; }
    }

    [ProtoContract, DataContract]
    public class LongNameSetValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1), DataMember]
        private readonly NameEditStatus m_longNameEditStatus;

        [ProtoMember(2), DataMember]
        private readonly string m_longName = "";

        /// <summary>
        /// The argument order here is name then status, the reverse of the NameValueEventArgs
        /// constructor.
        /// </summary>
        public LongNameSetValueEventArgs(string name, NameEditStatus status)
        {
            m_longNameEditStatus = status;
            m_longName = name;
        }

        /// <summary>
        /// Leaves the status at its enum default and the name empty.
        /// </summary>
        public LongNameSetValueEventArgs() { }

        public NameEditStatus LongNameEditStatus { get { return m_longNameEditStatus; } }
        public string LongName { get { return m_longName; } }
    }


    [ProtoContract, DataContract]
    public class ChannelNameOptionDisplayValueEventArgs : NameDisplayValueEventArgs
    {
        public ChannelNameOptionDisplayValueEventArgs() {}

        /// <summary>
        /// Copies the base names. Because ShortNameEditStatus always reads Default, the copy stores
        /// Default as its short status. FormatCompString is not carried over, so it starts empty.
        /// </summary>
        public ChannelNameOptionDisplayValueEventArgs(NameDisplayValueEventArgs baseClassArgs)
            : base(baseClassArgs.LongNameEditStatus, baseClassArgs.LongName, baseClassArgs.ShortNameEditStatus,
                baseClassArgs.ShortName)
        {
        }


        /// <summary>
        /// The label properties stay null until set. Tags start at 1 again because protobuf-net
        /// keeps subclass fields in their own nested message, under the base's ProtoInclude tag.
        /// </summary>
        [ProtoMember(1), DataMember]
        public string UserLabel { get; set; }

        [ProtoMember(2), DataMember]
        public string InheritedLabel { get; set; }
        
        [ProtoMember(3), DataMember]
        public string IoLogicalDevice { get; set; }

        [ProtoMember(4), DataMember]
        public string IoPhysicalDevice { get; set; }

        [ProtoMember(5), DataMember]
        public string PathNumber { get; set; }

        /// <summary>
        /// Returns the label for the chosen source, which may be null if it was never set; an
        /// option without a case throws NotImplementedException.
        /// </summary>
        public string GetName(ChannelNameOption option)
        {
            switch (option)
            {
                case ChannelNameOption.UserLabel:
                    return UserLabel;
                case ChannelNameOption.InheritedLabel:
                    return InheritedLabel;
                case ChannelNameOption.IoLogicalDevice:
                    return IoLogicalDevice;
                case ChannelNameOption.IoPhysicalDevice:
                    return IoPhysicalDevice;
                case ChannelNameOption.PathNumber:
                    return PathNumber;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
