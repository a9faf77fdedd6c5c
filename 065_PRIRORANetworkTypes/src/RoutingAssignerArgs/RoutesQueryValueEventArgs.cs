using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    /// <summary>
    /// Results for routes query.
    /// </summary>
    [DataContract]
    public class RoutesQueryValueEventArgs : ValueEventArgs
    {
        [DataMember] private readonly string m_argument;

        [DataMember] private readonly RoutingDomain[] m_routedDomains;

        /// <summary>
        /// Shared instance with an empty argument and null Results; it should never be modified.
        /// </summary>
        public static readonly RoutesQueryValueEventArgs Blank = new RoutesQueryValueEventArgs(string.Empty);

        /// <summary>
        /// Leaves Results null rather than empty.
        /// </summary>
        public RoutesQueryValueEventArgs(string argumentAddressString)
        {
            m_argument = argumentAddressString;
        }

        public RoutesQueryValueEventArgs(string argumentAddressString, RoutingDomain[] routedDomains)
        {
            m_argument = argumentAddressString;
            m_routedDomains = routedDomains;
        }

        /// <summary>
        /// Equal to argument address string from corresponding request.
        /// </summary>
        public string Argument
        {
            get { return m_argument; }
        }

        /// <summary>
        /// List of routing domains and short names of strips which have routes assigned to the strip.
        /// </summary>
        public RoutingDomain[] Results
        {
            get { return m_routedDomains; }
        }
    }
}
