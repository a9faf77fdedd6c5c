/*
 * Metering client that reserves one slot for each metered component of a device. Each assigned
 * slot number is written into that component's meter slot parameter. The numbers are written again
 * whenever the server renumbers the slots or the device reports that its metered components were
 * updated. Both subscriptions are removed when the server drops the client.
 */
using System;

using DanteFacade;

using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    internal class DanteDeviceIOMeteringClient : PRIRORA.TempestDante.Metering.MeteringClient
    {
        private readonly PRIRORA.TempestDante.IODevice.IProvidesMeteredComponents meteredComponentsProvider;
        private readonly PRIRORA.TempestDante.Metering.SlotRange slotRange;

        public DanteDeviceIOMeteringClient(PRIRORA.TempestDante.IODevice.IProvidesMeteredComponents deviceMeter, DeviceId deviceId, PRIRORA.TempestDante.DanteChannelRanges channelRanges)
            : base(deviceId, channelRanges)
        {
            meteredComponentsProvider = deviceMeter;
            meteredComponentsProvider.MeteredComponentsUpdated += HandleMeteredComponentsUpdated;
            // The slot count is fixed here, and a later component update reapplies numbers without
            // resizing the range.
            var slotCount = (uint) System.Linq.Enumerable.Count(meteredComponentsProvider.MeteredComponents);
            slotRange = new PRIRORA.TempestDante.Metering.SlotRange(slotCount); 
            slotRange.NumbersChanged += HandleSlotNumbersChanged;
        }

        public override PRIRORA.TempestDante.Metering.SlotRange SlotRange { get { return slotRange; } }

        protected override void HandleDroppedFromServer()
        {
            base.HandleDroppedFromServer();
            
            // Detaches both handlers after the base handling, so no further parameter writes
            // follow a drop.
            slotRange.NumbersChanged -= HandleSlotNumbersChanged;
            meteredComponentsProvider.MeteredComponentsUpdated -= HandleMeteredComponentsUpdated;
        }

        private void ApplySlotNumbers(System.Collections.Generic.IEnumerable<int> slotNumbers)
        {
            // Components with no slot parameter are skipped, and Zip pairs the remaining
            // parameters with slots in order, stopping at the shorter sequence. With components A
            // (no parameter), B and C and slots 5, 6 and 7, B gets 5 and C gets 6.
            foreach (var driver in System.Linq.Enumerable.Zip(System.Linq.Enumerable.Select(meteredComponentsProvider.MeteredComponents, component => component.MeterSlotParameter).WhereNotNull(), slotNumbers, (parameter, number) => new { signalLevelParameter = parameter, slotNumber = number }))
                driver.signalLevelParameter.RequestSet(driver.slotNumber);
        }

        private void HandleSlotNumbersChanged(object sender, EventArgs e)
        {
            ApplySlotNumbers(slotRange.Numbers);
        }

        private void HandleMeteredComponentsUpdated(object sender, EventArgs e)
        {
            ApplySlotNumbers(slotRange.Numbers);
        }
    }
}
