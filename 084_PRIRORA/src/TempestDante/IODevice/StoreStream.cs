/*
 * Defines a base for IO hosts that refuse to enumerate Dante device IO, and a metering client for
 * a set of metered components. The client sizes its slot range from the component count at
 * construction. Whenever the server changes the slot numbers, or the provider reports updated
 * components, it pushes each slot number to the matching component's meter slot parameter, in
 * order. Once dropped from the server it unsubscribes from both events, so no further assignments
 * are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.DanteDotNet;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    internal abstract class UnsupportedDanteDeviceIOHost : IHostsDanteDeviceIO
    {
        protected UnsupportedDanteDeviceIOHost()
        {
        }

        /// <summary>
        /// Any read through the interface throws NotSupportedException.
        /// </summary>
        IEnumerable<DanteDeviceIO> IHostsDanteDeviceIO.DanteDeviceIO => throw new NotSupportedException();
    }

    internal class MeteredComponentsClient : MeteringClient
    {
        private readonly IProvidesMeteredComponents meteredComponentsProvider;

        private readonly SlotRange slotRange;

        public MeteredComponentsClient(
            IProvidesMeteredComponents meteredComponentsProvider,
            DeviceId deviceId,
            DanteChannelRanges channelRanges)
            : base(deviceId, channelRanges)
        {
            this.meteredComponentsProvider = meteredComponentsProvider;

            this.meteredComponentsProvider.MeteredComponentsUpdated += HandleMeteredComponentsUpdated;

            // The count is taken only once, so later component updates reassign slots but never
            // resize the range.
            int length = this.meteredComponentsProvider.MeteredComponents.Count();

            slotRange = new SlotRange((uint)length);
            // Subscribed after the range exists, so the handler can always read slotRange.Numbers.
            slotRange.NumbersChanged += HandleSlotNumbersChanged;
        }

        public override SlotRange SlotRange => slotRange;

        protected override void HandleDroppedFromServer()
        {
            base.HandleDroppedFromServer();

            // Both unsubscribes stop events from driving RequestSet on a client the server has
            // dropped.
            slotRange.NumbersChanged -= HandleSlotNumbersChanged;
            meteredComponentsProvider.MeteredComponentsUpdated -= HandleMeteredComponentsUpdated;           
        }

        private void AssignMeterSlots(IEnumerable<int> slotNumbers)
        {
            // Components without a meter slot parameter are skipped before pairing, and Zip stops
            // at the shorter sequence. For example, with components A (no parameter), B and C and
            // numbers 10, 11 and 12, B gets 10, C gets 11 and 12 is unused.
            var assignments = meteredComponentsProvider.MeteredComponents
                .Select(component => component.MeterSlotParameter)
                .WhereNotNull()
                .Zip(slotNumbers, (parameter, slotNumber) => new DriveFactory<MeterSlotDeviceParameter, int>(parameter, slotNumber));

            foreach (var assignment in assignments)
            {
                // Each parameter is asked to take its slot number through RequestSet.
                assignment.signalLevelParameter.RequestSet(assignment.slotNumber);
            }
        }

        private void HandleSlotNumbersChanged(object sender, EventArgs e)
        {
            AssignMeterSlots(slotRange.Numbers);
        }

        private void HandleMeteredComponentsUpdated(object sender, EventArgs e)
        {
            // Reassigns using the current numbers, because the component list may now differ from
            // the last assignment.
            AssignMeterSlots(slotRange.Numbers);
        }
    }
}
