/*
 * Describes the set of domains a query is made about, with their common IO style and audio sample
 * rate. Instances come only from the static builders. The builders drop invalid domains, replace
 * each remaining one with the domain the redirector returns for its address, and return null when
 * nothing usable remains. QueryFilters reads the IO style, sample rate and domains from here.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Querying
{
    public sealed class QuerySubjects
    {
        /// <summary>
        /// Filled on the first read of AddressesForRouting and reused after that.
        /// </summary>
        private Address[] m_addressesForRouting;

        /// <summary>
        /// Creates a QuerySubjects with addresses from the specified domain.
        /// </summary>
        public static QuerySubjects BuildFromDomain(Domain subjectDomain)
        {
            var dm = NetManager.Instance.Domains;
            if (!IsDomainValidQuerySubject(subjectDomain))
            {
                return null;
            }

            // NOTE: We don't want to register the domain under the subject address.
            var redirectedDomain = dm.Redirector.GetRedirectedDomain(subjectDomain.Address);
            // If the redirector returns null for this address, there is no query subject.
            if (redirectedDomain == null)
            {
                return null;
            }
            return new QuerySubjects(new[] { redirectedDomain }, redirectedDomain.Address.IOStyle)
                {
                    AudioSampleRate = NetManager.Instance.GetGoverningAudioSampleRate(redirectedDomain)
                };
        }

        /// <summary>
        /// Creates a QuerySubjects with addresses from the specified domains.
        /// </summary>
        public static QuerySubjects BuildFromDomains(IEnumerable<Domain> subjectDomains)
        {
            // Invalid domains are skipped and null redirections are dropped. Null is returned when
            // no domain is valid or the redirected domains have no common IO style.
            PriroraAssert.Assert(subjectDomains != null);

            var dm = NetManager.Instance.Domains;
            var validSubjectDomains = subjectDomains.Where(IsDomainValidQuerySubject).ToArray();
            if (validSubjectDomains.Length == 0)
            {
                return null;
            }

            var redirector = dm.Redirector;
            var redirectedDomains = validSubjectDomains.Select(d => redirector.GetRedirectedDomain(d.Address)).WhereNotNull().ToArray();
            var ioStyle = redirectedDomains.ExtractCommonIoStyle();

            if (ioStyle == RoutingAssignerArgs.IoStyle.Invalid)
            {
                return null;
            }

            var querySubjects = new QuerySubjects(redirectedDomains, ioStyle);

            SampleRate[] sampleRates;
            // Only the common rate is kept. The per-domain rates written to sampleRates are not
            // used.
            querySubjects.AudioSampleRate = NetManager.Instance.GetCommonAudioSampleRate(redirectedDomains, out sampleRates);

            return querySubjects;
        }

        /// <summary>
        /// Creates a QuerySubjects without any domains for the specified IO style.
        /// </summary>
        public static QuerySubjects GetEmpty(RoutingAssignerArgs.IoStyle ioStyle)
        {
            PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.Invalid);
            return new QuerySubjects(new Domain[0], ioStyle);
        }

        /// <summary>
        /// Component addresses always qualify. IO addresses qualify only when the domain contains
        /// at least one subdomain, and everything else is rejected.
        /// </summary>
        private static bool IsDomainValidQuerySubject(Domain domain)
        {
            if (domain == null)
            {
                return false;
            }

            var address = domain.Address;
            if (address.IsComponent)
            {
                return true;
            }

            if (address.IsIO)
            {
                var cd = domain as IContainsDomains;
                if (cd != null)
                {
                    return cd.SubDomains.Any();
                }
            }
            return false;
        }

        private QuerySubjects(Domain[] domains, RoutingAssignerArgs.IoStyle ioStyle)
        {
            PriroraAssert.Assert(domains != null);
            PriroraAssert.Assert(ioStyle != RoutingAssignerArgs.IoStyle.Invalid);

            Domains = domains;
            IOStyle = ioStyle;
        }

        public Domain[] Domains { get; }
        /// <summary>
        /// This is re-projected on each enumeration, so it always reflects the current
        /// Domain.Address values.
        /// </summary>
        public IEnumerable<Address> Addresses => Domains?.Select(d => d.Address) ?? Enumerable.Empty<Address>();
        public IEnumerable<Address> AddressesForRouting
        {
            get
            {
                if (m_addressesForRouting == null)
                {
                    // Uses the alias when a domain has one and its address otherwise. The array is
                    // built once, so later alias changes are not seen here.
                    m_addressesForRouting = (Domains?.Select(d => d.Aliasing != Domain.NoAlias ? d.Aliasing : d.Address) ??
                               Enumerable.Empty<Address>()).ToArray();
                }

                return m_addressesForRouting;
            }
        }
        public RoutingAssignerArgs.IoStyle IOStyle { get; }

        public SampleRate AudioSampleRate { get; private set; }

        public bool Any => Domains != null && Domains.Length > 0;
    }
}
