/*
 * Wraps a list of VersionData as protobuf field 1 and renders it as one "Name: CurrentVersion"
 * line per entry. Versions returns a new list on each call, so callers cannot add or remove stored
 * entries, although the VersionData items themselves are shared.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Contains a list of all the eligible devices fit to run SucceedUpdate as 
    /// a list of VersionData objects.
    /// </summary>
    [ProtoBuf.ProtoContract, DataContract]
    public class VersionListValueEventArgs : ValueEventArgs
    {
        [ProtoBuf.ProtoMember(1), DataMember] readonly List<VersionData> m_versions = new List<VersionData>();

        /// <summary>
        /// With no arguments the list is empty; otherwise it keeps the given order.
        /// </summary>
        public VersionListValueEventArgs(params VersionData[] versionData)
        {
            m_versions = versionData.ToList();
        }

        public VersionListValueEventArgs()
        {
        }

        public List<VersionData> Versions
        {
            get { return new List<VersionData>(m_versions); }
        }

        public string GetVersionsString()
        {
            var sb = new StringBuilder();
            foreach (var item in m_versions)
            {
                sb.AppendLine(item.Name + ": " + item.CurrentVersion);
            }

            return sb.ToString();
        }

        public override string ToString()
        {
            // An empty list gives "No versions" instead of the empty string that GetVersionsString
            // would return.
            if (m_versions.Count == 0)
            {
                return "No versions";
            }

            return GetVersionsString();
        }
    }
}
