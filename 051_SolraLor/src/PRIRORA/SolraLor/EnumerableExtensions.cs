using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// extensions.
    /// </summary>
    public static class EnumerableExtensions {
        /// <summary>
        /// Checks the io style are consistent.
        /// </summary>
        /// <param name="addressables">The addressables.</param>
        /// <returns>The resulting <see cref="bool"/>.</returns>
        public static bool IoStylesAreConsistent(this IEnumerable<NetEntity<Address>> addressables) {
            // An empty sequence gives false, because its distinct count is 0, not 1.
            return addressables.Select(addressable => addressable.NetID.IOStyle).Distinct().Count() == 1;
        }

        /// <summary>
        /// Returns the io style of the first addressable, or the default if there are none.
        /// </summary>
        /// <param name="addressables">The addressables.</param>
        /// <returns>The resulting <see cref="NetworkTypes.RoutingAssignerArgs.IoStyle"/>.</returns>
        public static NetworkTypes.RoutingAssignerArgs.IoStyle ExtractCommonIoStyle(this IEnumerable<NetEntity<Address>> addressables) {
            // With no addressables this returns the enum default.
            return addressables.Select(addressable => addressable.NetID.IOStyle).FirstOrDefault();
        }

        public static bool SignalsAreConsistent(this IEnumerable<ICarriesSignals> signalCarriers) {
            // An empty sequence gives false.
            return signalCarriers.Select(signalCarrier => signalCarrier.CarriedSignals).Distinct().Count() == 1;
        }

        public static Signals ExtractCommonSignals(this IEnumerable<ICarriesSignals> signalCarriers) {
            return signalCarriers.Select(signalCarrier => signalCarrier.CarriedSignals).FirstOrDefault();
        }

        public static uint ExtractSummingCount(this IEnumerable<ISumsSignals> signalSummers) {
            // Returns the smallest summing count. An empty sequence throws
            // InvalidOperationException.
            return signalSummers.Select(signalSummer => signalSummer.SummingCount).OrderBy(summingCount => summingCount).First();
        }
    }
}
