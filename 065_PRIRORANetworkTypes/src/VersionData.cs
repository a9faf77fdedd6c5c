/*
 * Holds one updateable component's version state: its name, current and required version, status
 * text, whether an update is required, a button label, and connector, daisy chain index, card and
 * device serial numbers. Every field is read-only, set once in the constructor and exposed through
 * get-only properties. The type serializes through both protobuf and DataContract. Value equality
 * and the hash code cover the same subset of fields, which leaves out the daisy chain index and
 * the button label, so equal instances always hash alike.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Versioning information relative to the updateable compnent identified, and whether
    /// an update to that component is required.
    /// </summary>
    [ProtoBuf.ProtoContract, DataContract]
    public class VersionData : IEquatable<VersionData>
    {
        /// <summary>
        /// Ready-made status texts; the constructor does not check that status matches one of
        /// these, so any string is accepted.
        /// </summary>
        public const string ConnectionLostMessage = "Error: Connection lost";
        public const string NotConnectedMessage = "Error: Not connected";
        public const string NoCurrentVersionErrorMessage = "Error: No current version";
        public const string MissingUpdateFileErrorMessage = "Error: Missing update file";
        public const string NoValidUpdateFileMessage =      "No valid update file found";
        public const string VerifyingUpdateFile = "Verifying update file";
        public const string UpToDateMessage =               "Up to date";
        public const string UpdateDeviceMessage =           "Press and hold button to start update";
        public const string AutoUpdatePendingMessage =      "Automatic update pending";
        public const string UpdateDeviceReferMessage =      "Press and hold button to start update (refer to install notes)";
        public const string UpdateRequiredMessage =         "Update required (refer to install notes)";
        public const string ExportMessage =                 "Press and hold button to export update file";

        /// <summary>
        /// Values for buttonLabel; UpdateLabel is the constructor default.
        /// </summary>
        public const string UpdateLabel = "Update";
        public const string ExportLabel = "Export";

        /// <summary>
        /// Protobuf tags 1 to 10 identify these fields on the wire, so renumbering them breaks
        /// exchange with peers that use the existing tags.
        /// </summary>
        [ProtoBuf.ProtoMember(1), DataMember]
        readonly string m_name;

        [ProtoBuf.ProtoMember(2), DataMember]
        readonly string m_currentVersion;

        [ProtoBuf.ProtoMember(3), DataMember]
        readonly string m_requiredVersion;

        [ProtoBuf.ProtoMember(4), DataMember]
        readonly string m_status;

        [ProtoBuf.ProtoMember(5), DataMember]
        readonly bool m_updateRequired;

        [ProtoBuf.ProtoMember(6), DataMember]
        readonly int m_connector;

        [ProtoBuf.ProtoMember(7), DataMember]
        readonly int m_daisyChainIndex;

        [ProtoBuf.ProtoMember(8), DataMember]
        readonly int m_card;

        [ProtoBuf.ProtoMember(9), DataMember]
        readonly string m_buttonLabel;

        [ProtoBuf.ProtoMember(10), DataMember]
        readonly string m_deviceSerial;

        /// <summary>
        /// Copies each argument into its field without validation, and null strings stay null. If
        /// omitted, buttonLabel is UpdateLabel, connector, daisyChainIndex and card are 0, and
        /// deviceSerial is null.
        /// </summary>
        public VersionData(string name, string current, string required, string status, bool updateRequired, string buttonLabel = UpdateLabel, int connector = 0, int daisyChainIndex = 0, int card = 0, string deviceSerial = null)
        {
            m_name = name;
            m_currentVersion = current;
            m_requiredVersion = required;
            m_status = status;
            m_buttonLabel = buttonLabel;
            m_updateRequired = updateRequired;
            m_connector = connector;
            m_daisyChainIndex = daisyChainIndex;
            m_card = card;
            m_deviceSerial = deviceSerial;
        }

        /// <summary>
        /// Leaves every field at its default: null strings, false and zero.
        /// </summary>
        public VersionData() {} 

        public string Name
        {
            get { return m_name; }
        }

        public string CurrentVersion
        {
            get { return m_currentVersion; }
        }

        public string RequiredVersion
        {
            get { return m_requiredVersion; }
        }

        public string Status
        {
            get { return m_status; }
        }

        public bool UpdateRequired
        {
            get { return m_updateRequired; }
        }

        public int Connector
        {
            get { return m_connector; }
        }

        public int DaisyChainIndex
        {
            get { return m_daisyChainIndex; }
        }

        public int Card
        {
            get { return m_card; }
        }

        public string ButtonLabel
        {
            get { return m_buttonLabel; }
        }

        public string DeviceSerial
        {
            get { return m_deviceSerial; }
        }

        public override bool Equals(object obj)
        {
            // Any argument that is not a VersionData becomes null through the as cast and compares
            // unequal.
            return Equals(obj as VersionData);
        }

        /// <summary>
        /// Folds eight fields by multiplying the running value by 397 and XOR-ing in the next
        /// field, with null strings counting as 0. The unchecked block lets overflow wrap instead
        /// of throwing. A default instance hashes to 0, because every term is 0 and
        /// false.GetHashCode() is 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (m_name != null ? m_name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (m_currentVersion != null ? m_currentVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (m_requiredVersion != null ? m_requiredVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (m_status != null ? m_status.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ m_updateRequired.GetHashCode();
                hashCode = (hashCode * 397) ^ m_connector;
                hashCode = (hashCode * 397) ^ m_card;
                return (hashCode*397) ^ (m_deviceSerial != null ? m_deviceSerial.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// The string comparisons are ordinal and treat two nulls as equal; the final == on strings
        /// is also an ordinal value comparison. Two entries that differ only in daisy chain index
        /// or button label are equal.
        /// </summary>
        public bool Equals(VersionData other)
        {
            // VersionData defines no == operator, so this is a plain reference check against null.
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return string.Equals(m_name, other.m_name, StringComparison.Ordinal) && 
                string.Equals(m_currentVersion, other.m_currentVersion, StringComparison.Ordinal) &&
                string.Equals(m_requiredVersion, other.m_requiredVersion, StringComparison.Ordinal) && 
                string.Equals(m_status, other.m_status, StringComparison.Ordinal) &&
                m_updateRequired.Equals(other.m_updateRequired) &&
                m_connector == other.m_connector &&
                m_card == other.m_card &&
                m_deviceSerial == other.m_deviceSerial;
        }
    }
}
