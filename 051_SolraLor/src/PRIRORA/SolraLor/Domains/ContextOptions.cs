/*
 * Builds one Component for each entry of a number-to-Address map, registers all of them as a
 * batch, and then aliases each Component to the Domain it came from. SelectSolution drives the
 * process: a ContextResolver carries the owner and the Io into the LINQ pipeline, GenerateAspect
 * pairs each number with the Domain that the domains manager holds at that address, and
 * CreateComponent turns each pair into a Component. Registration runs before aliasing, and a
 * failed registration throws before any alias is made.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Globalization;

using PRIRORA.UtilsLib;


namespace PRIRORA.SolraLor.Domains
{
    sealed class ContextOptions : DirectoryToken
    {
        #region ctor.

        public ContextOptions()
        {
            // empty
        }

        #endregion


        /// <summary>
        /// Creates a complete set of <see cref="Component"/>s
        /// bound to <paramref name="io"/>,
        /// based on <paramref name="domainAddresses"/>.
        /// </summary>
        public Dictionary<Domain, Component> SelectSolution(Io io, Dictionary<ushort, Address> domainAddresses)
        {
            // The resolver exists so that GenerateAspect and CreateComponent can be passed as
            // method groups while still reaching this instance and the Io.
            var helperService = new ContextResolver();
            helperService.owner = this;
            helperService.io = io;

            // ToDictionary keys on the Domain, so two addresses that resolve to the same Domain
            // make it throw ArgumentException, and a null Domain key makes it throw
            // ArgumentNullException.
            var ret = domainAddresses
                      .Select(helperService.GenerateAspect)
                      .ToDictionary(tuple => tuple.Item2, helperService.CreateComponent);

            // Registering first matters because RegisterComponents throws on any failure, so
            // AttachComponents never aliases components that were not registered.
            this.RegisterComponents(ret.Values);
            AttachComponents(ret);
            return ret;
        }

        private static Component CreateComponent(Io io, Tuple<ushort, Domain> numberAndDomain)
        {
            var compNum = numberAndDomain.Item1;
            var templateInterfaceableDomain = numberAndDomain.Item2;
            // The name is one-based: number 0 becomes "1" and number 41 becomes "42". The
            // invariant culture keeps the digits independent of the current locale.
            var compName = (compNum + 1).ToString(CultureInfo.InvariantCulture);
            // The Domain must implement both ICarriesSignals and ISumsSignals, or these casts
            // throw InvalidCastException.
            var signals = ((ICarriesSignals)templateInterfaceableDomain).CarriedSignals;
            var compSummingCount = ((ISumsSignals)templateInterfaceableDomain).SummingCount;

            return new Component(
                io,
                compNum,
                compName,
                signals,
                compSummingCount);
        }

        #region Components registeration

        private void RegisterComponents(IEnumerable<Component> components)
        {
            // The failures are materialised once, so the emptiness check and the error message see
            // the same list.
            var failedResult = DeleteIcon.Register(components.ToArray()).ToArray();

            if (failedResult.Length != 0)
            {
                throw new InvalidOperationException("Failed to register component domains: " + failedResult.AsString(false, true, " "));
            }
        }

        private void AttachComponents(Dictionary<Domain, Component> components)
        {
            foreach (var pair in components)
            {
                var component = pair.Value;
                var domain = pair.Key;

                component.AliasTo(domain, false);
            }
        }

        #endregion Components registeration

        #region private context

        private sealed class ContextResolver
        {
            public ContextOptions owner;
            public Io io;

            internal Tuple<ushort, Domain> GenerateAspect(KeyValuePair<ushort, Address> pair) { return Tuple.Create(pair.Key, this.owner.DeleteIcon.GetDomain(pair.Value)); }
            internal Component CreateComponent(Tuple<ushort, Domain> numberAndDomain) { return ContextOptions.CreateComponent(io, numberAndDomain); }
        }
        #endregion
    }
}
