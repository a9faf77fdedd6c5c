/*
 * Describes one component's name, integer current version, connector, daisy chain index and local
 * flag. Every field is read-only and serialized only through DataContract, with no protobuf tags,
 * unlike VersionData.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Provides information about a particular component of the system, componened by name, together with the location from which
    /// the associated version number can be queried.
    /// </summary>
    [DataContract]
    public class VersionedComponentInfo
    {
        [DataMember] readonly string m_deviceName;
        [DataMember] readonly int    m_connector;
        [DataMember] readonly int    m_currentVersion; 
        [DataMember] readonly int    m_daisyChainIndex;
        [DataMember] readonly bool   m_isLocal;

        /// <summary>
        /// A null deviceName is stored as the empty string, so DeviceName is not null after
        /// construction. daisyChainIndex defaults to 0 and isLocal to false. The argument order
        /// puts currentVersion before connector.
        /// </summary>
        public VersionedComponentInfo(string deviceName, int currentVersion, int connector, int daisyChainIndex = 0, bool isLocal = false)
        {
            m_deviceName = deviceName ?? string.Empty;
            m_connector = connector;
            m_currentVersion = currentVersion;
            m_daisyChainIndex = daisyChainIndex;
            m_isLocal = isLocal;
        }

        public string DeviceName
        {
            get { return m_deviceName; }
        }

        public int CurrentVersion
        {
            get { return m_currentVersion; }
        }

        public int Connector
        {
            get { return m_connector; }
        }

        public int DaisyChainIndex
        {
            get { return m_daisyChainIndex; }
        }

        public bool IsLocal
        {
            get { return m_isLocal; }
        }

    }
}
