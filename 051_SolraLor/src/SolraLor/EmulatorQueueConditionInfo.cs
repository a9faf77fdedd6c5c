using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

using NetIoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{
    /// <summary>
    /// Convenience class which loads and initializes IO domains
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class EmulatorQueueConditionInfo : DeploymentServiceConditionInfo
    {
        /// <summary>
        /// Convenience constructor
        /// </summary>
        public EmulatorQueueConditionInfo()
        {
        }

        /// <summary>
        /// Creates and registers an IO domain for each ordered address set of the specified logical device
        /// </summary>
        /// <param name="parentSlot">The parent logicals slot that owns the logicals for which IO Domains will be loaded</param>
        /// <param name="logicalDevice">The logical device whose ordered address sets define the IO domains</param>
        /// <returns>A dictionary of the created IO domains mapped to their ordered address sets</returns>
        public Dictionary<Io, OrderedAddressSet> AddMenu(Slot parentSlot, LogicalDevice logicalDevice)
        {
            // An IO's index is its set's position plus one, so the first ordered address set
            // becomes IO 1.
            var ioSets = logicalDevice.OrderedAddressSets
                .Select((addressSet, index) => new DirectoryCollectionConditionInfo<OrderedAddressSet, Io>(
                            addressSet, CreateIo(parentSlot, index, addressSet)))
                .ToDictionary(pair => pair.io, pair => pair.orderedComponentSet);
            var ioDomains = ioSets.Keys.ToArray();
            // Every IO is registered in a single call, and any domain that failed to register
            // causes an exception.
            var failed = DomainsManager.Register(ioDomains).ToArray();
            if (failed.Length != 0)
            {
                throw new InvalidOperationException("Failed to register logical IO domains: " +
                                                    failed.AsString(false, true, " "));
            }

            return ioSets;
        }

        private static Io CreateIo(Slot parentSlot, int index, OrderedAddressSet addressSet)
        {
            return new Io(parentSlot, (UInt16) (index + 1), addressSet.IoStyle,
                          addressSet.CarriedSignals.ToDescription(), addressSet.CarriedSignals,
                          addressSet.SummingCount);
        }
    }
}
