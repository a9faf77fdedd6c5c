/*
 * Groups a sub-host's inputs and outputs. Two slots with IDs 1 and 2 are set up on the sub-host,
 * and a DeviceIO array is built for each through a profile that pairs a slot with the Source or
 * Destination style. One constructor reuses slots found at nested addresses and takes an external
 * builder. The other always creates new slots and builds I/O from counts with a contiguous
 * builder. NetDomains flattens the slots and the device domains, and GetInput/GetOutput give
 * bounds-checked access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice
{
    public class DeviceIOCollection
    {
        public enum IoSlotId
        {
            Input  = 1,
            Output = 2
        }

        /// <summary>
        /// Applied to newly created slots and forced onto reused ones.
        /// </summary>
        private const Arrangement IoArrangement = Arrangement.Plural;

        public DeviceIOCollection(SubHost subHost, DeviceIOBuilder deviceIOBuilder)
        {
            host = subHost;
            // The slot properties must be assigned before the builders run, because InputProfile
            // and OutputProfile read InputSlot and OutputSlot.
            ioSlots = new[] { InputSlot = RetrieveOrCreateSlot(subHost, IoSlotId.Input),
                              OutputSlot = RetrieveOrCreateSlot(subHost, IoSlotId.Output) };

            inputs  = deviceIOBuilder.BuildDeviceIO(InputProfile);
            outputs = deviceIOBuilder.BuildDeviceIO(OutputProfile);
        }

        public DeviceIOCollection(SubHost subHost,
                                  ushort inputCount,
                                  ushort outputCount,
                                  Signals signalType,
                                  ushort componentsPerIO = 1,
                                  ILabelsComponents labelsComponents = null,
                                  ILabelsDeviceIO labelsDeviceIO = null)
        {
            host = subHost;
            ioSlots = new[] { InputSlot = CreateSlot(subHost, IoSlotId.Input),
                              OutputSlot = CreateSlot(subHost, IoSlotId.Output) };

            // Each builder gets its own count and is disposed as soon as its array is built.
            using (var inputBuilder = new ContiguousDeviceIOBuilder(inputCount, signalType, componentsPerIO, labelsComponents, labelsDeviceIO))
            {
                inputs = inputBuilder.BuildDeviceIO(InputProfile);
            }

            using (var outputBuilder = new ContiguousDeviceIOBuilder(outputCount, signalType, componentsPerIO, labelsComponents, labelsDeviceIO))
            {
                outputs = outputBuilder.BuildDeviceIO(OutputProfile);
            }
        }

        private static Slot CreateSlot(SubHost subHost, IoSlotId id) => new Slot(subHost, (ushort)id, id.ToString(), IoArrangement);

        private static Slot RetrieveOrCreateSlot(SubHost subHost, IoSlotId id)
        {
            // Looks under the sub-host at the slot ID (1 for input, 2 for output). If nothing
            // there is a Slot, a fresh one is created instead.
            var address = subHost.Address.CreateNested((ushort)id, IoStyle.None);

            var slot = subHost.Get(address) as Slot;
            if (slot is null)
            {
                return CreateSlot(subHost, id);
            }

            slot.ArrangementOfSubDomains = IoArrangement;
            return slot;
        }

        /// <summary>
        /// Matches a slot by its enum name, "Input" or "Output", and counts its sub-domains;
        /// returns null when no slot matches. Every sub-domain of the sub-host must be a Slot,
        /// since Cast&lt;Slot&gt; throws on anything else.
        /// </summary>
        public static ushort? CountIo(SubHost subHost, IoSlotId ioSlotId) =>
            subHost
                .SubDomains
                .Cast<Slot>()
                .FirstOrDefault(s => s.Name == ioSlotId.ToString()) is { } slot
                ? (ushort)slot.SubDomains.Count()
                : (ushort?)null;

        /// <summary>
        /// A new profile object is created on each access.
        /// </summary>
        private IoFamilyProfile InputProfile => new IoFamilyProfile(InputSlot, IoStyle.Source);

        private IoFamilyProfile OutputProfile => new IoFamilyProfile(OutputSlot, IoStyle.Destination);

        public string Name => SubHost.Name;

        public IEnumerable<DeviceIO> Inputs => inputs;

        public IEnumerable<DeviceIO> Outputs => outputs;

        public SubHost SubHost => host;

        public Slot InputSlot { get; private set; }

        public Slot OutputSlot { get; private set; }

        public IEnumerable<Domain> NetDomains
        {
            get
            {
                foreach (var slot in ioSlots)
                {
                    yield return slot;
                }

                // Distinct removes repeats within the inputs; inputs and outputs are de-duplicated
                // in separate passes.
                foreach (var netDomain in Inputs.SelectMany(i => i.NetDomains).Distinct())
                {
                    yield return netDomain;
                }

                foreach (var netDomain in Outputs.SelectMany(i => i.NetDomains).Distinct())
                {
                    yield return netDomain;
                }
            }
        }

        /// <summary>
        /// An index at or past the end returns null instead of throwing; with 4 inputs, index 4
        /// gives null.
        /// </summary>
        public DeviceIO GetInput(ushort zeroBasedIndex) => inputs.Length <= zeroBasedIndex ? null : inputs[zeroBasedIndex];

        public DeviceIO GetOutput(ushort zeroBasedIndex) => outputs.Length <= zeroBasedIndex ? null : outputs[zeroBasedIndex];

        public override string ToString() => $"\"{Name}\" [inputs: {inputs.Length}][outputs: {outputs.Length}]";

        private readonly SubHost host;
        private readonly Slot[] ioSlots;
        private readonly DeviceIO[] inputs;
        private readonly DeviceIO[] outputs;
    }
}
