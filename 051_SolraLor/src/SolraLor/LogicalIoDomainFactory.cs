/*
 * Creates one Io domain for each ordered address set of a logical device under a given slot, and
 * registers them all with the shared DomainsManager. It returns each Io paired with the address
 * set it came from. If any Io fails to register, the method throws instead of returning the map.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

#pragma warning disable 1591
// ReSharper disable UnusedMember.Global
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable IntroduceOptionalParameters.Global
// ReSharper disable MemberCanBeProtected.Global
// ReSharper disable UnusedParameter.Local

#nullable enable

namespace SolraLor
{
    // ReSharper disable once InconsistentNaming
    internal sealed class LogicalIoDomainFactory : DomainFactoryBase
    {
        #region Construction


        // ReSharper disable once InconsistentNaming
        public LogicalIoDomainFactory() { }

        #endregion
        #region Public methods

        public Dictionary<Io, OrderedAddressSet>
            CreateIos(Slot slot,
                LogicalDevice logicalDevice)
        {
            // An Io's number comes from its set's position in OrderedAddressSets: the third set,
            // at index 2, becomes Io 3.
            var iosByAddressSet =
                logicalDevice.OrderedAddressSets.Select((addressSet, index) =>
                        new ContextDesignerOutlineAttribute<OrderedAddressSet, Io>(
                            addressSet,
                            CreateIo(slot, index, addressSet)))
                    .ToDictionary(pair => pair.io,
                        pair => pair.orderedComponentSet);

            var logicalIOsAsDomains = iosByAddressSet.Keys.ToArray();
            var failedToRegister = DomainManager.Register(logicalIOsAsDomains).ToArray();

            // Failures are gathered for the whole batch first, so the message lists every Io that
            // did not register.
            if (failedToRegister.Length != 0)
            {
                throw new System.InvalidOperationException(
                    "Failed to register logical IO domains: " +
                    failedToRegister.AsString(spaceDelimit: true));
            }

            return iosByAddressSet;
        }

        /// <summary>
        /// The description text comes from the carried signals, while IoStyle and SummingCount are
        /// copied from the address set.
        /// </summary>
        private static Io
            CreateIo(Slot slot, int index,
                OrderedAddressSet addressSet) =>
            new Io(slot, (ushort) (index + 1), addressSet.IoStyle,
                addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals,
                addressSet.SummingCount);

        #endregion
    }
}
