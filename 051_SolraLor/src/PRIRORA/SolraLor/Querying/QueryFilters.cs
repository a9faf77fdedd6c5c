/*
 * Holds the criteria used to decide whether a candidate result fits a given set of query subjects.
 * The constructor derives the IO style, sample rate and carried signal from the subjects. Callers
 * then set the group, scope, layer and tag criteria and call the Filter* predicates, each
 * returning true to keep a candidate. Extra predicates registered in a static list run against
 * every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Querying
{
    public sealed class QueryFilters
    {
        public QueryFilters(QuerySubjects querySubjects)
        {
            // IOStyle holds the opposite of the subjects' style, and an Invalid result trips the
            // assertion.
            QuerySubjects = querySubjects;
            IOStyle = QuerySubjects.IOStyle.GetOppositeStyle();
            PriroraAssert.Assert(IOStyle != RoutingAssignerArgs.IoStyle.Invalid, "Unable to set IoStyle.");

            SubjectsSampleRate = QuerySubjects.AudioSampleRate;

            // This must run after QuerySubjects is assigned, since it reads the subjects' domains.
            PopulateCarriedSignals();
        }

        #region Filter registration
        /// <summary>
        /// The list is static, so each registration affects every QueryFilters instance. No removal
        /// is shown, and registering the same filter twice makes it run twice.
        /// </summary>
        private static readonly List<IProvidesQueryFilter> filters = new List<IProvidesQueryFilter>();
        public static void RegisterQueryFilter(IProvidesQueryFilter queryFilter)
        {
            filters.Add(queryFilter);
        }
        #endregion

        public QuerySubjects QuerySubjects{ get; }

        public HashSet<string> GroupNames { get; set; }
        public AddressingScope AddressingScope { get; set; } = PRIRORA.SolraLor.AddressingScope.Any;
        public RoutingAssignerArgs.IoStyle IOStyle { get; private set; }
        public SampleRate SubjectsSampleRate { get; }
        public Signals CarriedSignals { get; set; }
        public Layers LayerFilter { get; set; }
        public string[] TagFilters { get; set; }

        public bool FilterByGroup(IGroupable groupable)
        {
            // A null or empty set places no group restriction. Otherwise the group name must be in
            // the set.
            if (GroupNames == null || GroupNames.Count == 0)
            {
                return true;
            }

            return GroupNames.Contains(groupable.GroupingID.GroupName);
        }

        public bool FilterByAddress(IAddressed addressee)
        {
            // The default scope is Any. A null scope lets every addressee through.
            return AddressingScope == null || AddressingScope.AddressIsInScope(addressee);
        }

        public bool FilterByLayer(NetEntity netEntity)
        {
            PriroraAssert.Assert(netEntity != null, "netEntity is null");
            // A LayerFilter left at its default of zero lets everything through.
            return LayerFilter == default(Layers) || netEntity.Layers.HasAnyFlag(LayerFilter);
        }

        public bool FilterByTags(NetEntity netEntity)
        {
            PriroraAssert.Assert(netEntity != null, "netEntity is null");
            // A null TagFilters array disables tag filtering.
            return TagFilters == null || netEntity.HasTags(TagFilters);
        }
        
        public bool FilterBySignalCompatibility(ICarriesSignals signalCarrier)
        {
            // anything goes if what we're filtering for doesn't have a signal carrier (eg. a group)
            if (signalCarrier == null)
            {
                return true;
            }

            // Comms cannot carry signals
            if (signalCarrier.CarriedSignals == Signals.Comms)
            {
                return false;
            }

            // anything goes if we don't know what our desired signal happens to be
            var ourCarriedSignals = CarriedSignals;
            if (ourCarriedSignals == Signals.None)
            {
                return true;
            }

            // For example, subjects carrying Audio admit any carrier whose signals include the
            // Audio flag.
            return signalCarrier.CarriedSignals.HasBitFlag(ourCarriedSignals);
        }

        public bool FilterByAudioSampleRate(Func<SampleRate> getGoverningSampleRateOfQueryResult)
        {
            // When mismatched rates are allowed globally, the check is skipped and the callback is
            // never invoked.
            if (Options.Options.AllowsRoutesWithMismatchedAudioSampleRates)
                return true;

            // The check applies only when the subjects carry exactly Audio and their rate is
            // known.
            if (CarriedSignals != Signals.Audio || SubjectsSampleRate == SampleRate.Invalid)
            {
                return true;
            }

            // The result's rate is fetched only at this point, so its cost is paid only when a
            // comparison can actually happen.
            var matchedSampleRate = getGoverningSampleRateOfQueryResult();
            // For example, subjects at one rate and a result at a different valid rate are
            // rejected. A result whose rate is Invalid is kept.
            if (matchedSampleRate != SampleRate.Invalid && matchedSampleRate != SubjectsSampleRate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A single registered filter asking to drop the domain rejects it. With nothing
        /// registered, every domain passes.
        /// </summary>
        public bool FilterByAdditionalQueryFilters(Domain domain)
        {
            foreach (var filter in filters)
            {
                if(filter.ShouldFilterDomain(this, domain))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A signal is set only when every subject domain carries signals and all of them carry the
        /// same value. For example, two Audio domains give Audio, while Audio plus a non-carrier
        /// gives None. With no domains, both counts are zero, the distinct count is zero rather
        /// than one, and the result is None.
        /// </summary>
        private void PopulateCarriedSignals()
        {
            var hitems = QuerySubjects.Domains;
            var carriers = hitems.OfType<ICarriesSignals>().ToArray();
            if (carriers.Length != hitems.Length)
            {
                CarriedSignals = Signals.None;
                return;
            }

            var carriedSignals = carriers.Select(c => c.CarriedSignals).Distinct().ToArray();
            if (carriedSignals.Length != 1)
            {
                CarriedSignals = Signals.None;
                return;
            }

            CarriedSignals = carriedSignals[0];
        }
    }
}
