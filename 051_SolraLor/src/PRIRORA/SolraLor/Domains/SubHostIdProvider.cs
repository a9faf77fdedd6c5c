using System.Collections.Generic;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// A named map of sub-host names to sub-host ids, registered with
    /// <see cref="SubHostIdProviderManager"/> by the part that defines the sub-hosts.
    /// </summary>
    public sealed class SubHostIdProvider
    {
        private readonly Dictionary<string, ushort> m_ids;

        public SubHostIdProvider(string name, IDictionary<string, ushort> ids)
        {
            Name = name;
            m_ids = new Dictionary<string, ushort>(ids);
        }

        public string Name { get; }

        public bool TryGetId(string subHostName, out ushort id)
        {
            return m_ids.TryGetValue(subHostName, out id);
        }
    }
}
