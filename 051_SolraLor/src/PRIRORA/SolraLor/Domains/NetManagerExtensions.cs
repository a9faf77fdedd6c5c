namespace PRIRORA.SolraLor.Domains {
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    using PRIRORA.Severity;

    /// <summary>
    /// Defines extensions to <see cref="SolraLor.NetManager"/>.
    /// </summary>
    public static class NetManagerExtensions {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("NetManagerExtensions", SourceLevels.Verbose);

        /// <summary>
        /// A domain that is itself a Host is returned as is; any other domain is resolved to the
        /// Host registered at its address's HostID. The cast throws if that address holds some
        /// other kind of domain.
        /// </summary>
        private static Host GetHost(this NetManager netManager, Domain domain) { PriroraAssert.Assert(netManager != null); PriroraAssert.Assert(domain != null);
            Host mostLikelyHost = domain as Host;
            if(!(domain is Host)) {
                mostLikelyHost = (Host)netManager.Domains.GetDomain(new Address(domain.Address.HostID));
            }

            return mostLikelyHost;
        }

        /// <summary>
        /// Hosts reached through aliasing take precedence; the domain's own host is used only when
        /// none of its resources are aliased.
        /// </summary>
        private static IEnumerable<Host> GetGoverningHosts(this NetManager netManager, Domain domain) { PriroraAssert.Assert(netManager != null); PriroraAssert.Assert(domain != null);
            List<Host> aliasHosts = new List<Host>();
            foreach (var item in domain.GetAllDomains()) {
                if (item.Aliasing != Domain.NoAlias) {
                    Host h = netManager.GetHost(item.Aliasing);
                    aliasHosts.Add(h);
                }
            }

            // Duplicates are removed so a host reached through several aliased resources is
            // counted once.
            var distinct = aliasHosts.Distinct().ToList();
            if(distinct.Count > 0) {
                return distinct;
            }

            return new List<Host>() { netManager.GetHost(domain) };
        }

        private static Host GetHost(this NetManager netManager, Address address) { PriroraAssert.Assert(netManager != null); PriroraAssert.Assert(address != Address.FullyMasked);
            return (Host)netManager.Domains.GetDomain(new Address(address.HostID));
        }

        /// <summary>
        /// Gets the <see cref="SampleRate"/> that must be used to capture all audio from <paramref name="domain"/>.
        /// </summary>
        /// <param name="netManager">The <see cref="NetManager"/> that relates to <paramref name="domain"/>.</param>
        /// <param name="domain">The <see cref="Domains.Domain"/> to find the <see cref="SampleRate"/> of.</param>
        /// <returns>The <see cref="SampleRate"/> required to capture all audio for <paramref name="domain"/> or <see cref="SampleRate.NoSampleRate"/> if none exists..</returns>
        public static SampleRate GetGoverningAudioSampleRate(this NetManager netManager, Domain domain) {
            SampleRate seenSampleRate = SampleRate.NoSampleRate;

            foreach (Host host in netManager.GetGoverningHosts(domain)) {
                // Any disagreement between governing hosts yields Disabled at once. A host whose
                // rate is Disabled resets the tracking, so {48k, Disabled, 44.1k} ends at 44.1k
                // rather than Disabled.
                if(seenSampleRate != SampleRate.NoSampleRate && seenSampleRate != host.AudioSampleRate) {
                    return SampleRate.NoSampleRate;
                }

                seenSampleRate = host.AudioSampleRate;
            }

            return seenSampleRate;
        }

        /// <summary>
        /// Gets the <see cref="SampleRate"/> that must be used to capture all audio from <paramref name="domains"/>.
        /// </summary>
        /// <param name="netManager">The <see cref="NetManager"/> that relates to <paramref name="domains"/>.</param>
        /// <param name="domains">The <see cref="Domains.Domain"/>s to find the <see cref="SampleRate"/> of.</param>
        /// <param name="sampleRates">All <see cref="SampleRate"/>s found for <paramref name="domains"/>.</param>
        /// <returns>The <see cref="SampleRate"/> required to capture all audio for <paramref name="domains"/> or <see cref="SampleRate.NoSampleRate"/> if there is not exactly one.</returns>
        public static SampleRate GetCommonAudioSampleRate(this NetManager netManager, IEnumerable<Domain> domains, out SampleRate[] sampleRates) {
            PriroraAssert.Assert(netManager != null); PriroraAssert.Assert(domains != null);
            // Distinct on per-domain results: every domain resolving to 48k gives one entry and
            // returns 48k; one at 48k and one at 44.1k gives two entries and returns Disabled; an
            // empty input gives zero entries and also returns Disabled.
            sampleRates = domains.Select(netManager.GetGoverningAudioSampleRate).Distinct().ToArray();

            // A single distinct value that is itself Disabled is returned as Disabled too.
            if(sampleRates.Length != 1) {
                return SampleRate.NoSampleRate;
            }

            return sampleRates[0];
        }
    }
}
