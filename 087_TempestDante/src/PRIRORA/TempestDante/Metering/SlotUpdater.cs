using DanteFacade.ConMon;
using System;
using System.Collections.Generic;
using System.Linq;
using TempestDante.Metering;

namespace PRIRORA.TempestDante.Metering
{
	/// <summary>
	/// Singleton class that passes updated meter values to the corresponding MeterSlot instances.
	/// </summary>
	public sealed class SlotUpdater
	{
        private const short defaultDeviceID = 0;

		private readonly MeteringRegistration meteringRegistration = new MeteringRegistration();

		private static readonly Lazy<SlotUpdater> instance = new Lazy<SlotUpdater>(() => new SlotUpdater());

		private SlotUpdater() { }

		/// <summary>
		/// Gets the (singleton) <see cref="SlotUpdater"/> instance.
		/// </summary>
		public static SlotUpdater Instance => instance.Value;

		private static IEnumerable<MeterValue> SelectMeterValues(MeteringClient meteringClient,
			IEnumerable<MeterValue> txMeterValues, IEnumerable<MeterValue> rxMeterValues)
		{
			var channelRanges = meteringClient.ChannelRanges;

			return channelRanges.TxChannels.SelectRange(txMeterValues)
				.Concat(channelRanges.RxChannels.SelectRange(rxMeterValues));
		}

		internal void UpdateMeterSlots(MeteringClient meteringClient,
			MeterValue[] txMeterValues, MeterValue[] rxMeterValues)
		{
			// A zero in this list marks a channel with no meter position; those pairs are skipped
			// below.
			IEnumerable<int> overloadingMonitorNumbers = meteringClient.SlotRange.Numbers;
			if (overloadingMonitorNumbers == null) return;

			// Zip stops at the shorter sequence, so extra channels or extra slot numbers are
			// ignored; transmit values come before receive values in the pairing.
			foreach (var valueBeingTracked in SelectMeterValues(meteringClient, txMeterValues, rxMeterValues)
				.Zip(overloadingMonitorNumbers, (meterValue, slotNumber) => (meterValue, slotNumber))
				.Where(it => it.slotNumber != defaultDeviceID))
			{
				var (currentLevel, monitorNumber) = valueBeingTracked;

				this.meteringRegistration
					.Values.UpdateMeter(defaultDeviceID,
					monitorNumber, currentLevel.ValueDecibels, currentLevel.OverloadFlag);

				// Handlers run on every reading with the flag set, not only on its first rise.
				if (currentLevel.OverloadFlag)
				{
					this.NotifyOverloadHandlers(monitorNumber);
				}
			}
		}

		private void NotifyOverloadHandlers(int monitorNumber)
		{
			SignalOverloadListenerRegistry overloadTracker = SignalOverloadListenerRegistry.Instance;

			IHandlesSignalOverload[] overloadHandlers = overloadTracker
				.GetHandlers(monitorNumber);

			// A position with no registered listeners may yield null rather than an empty array.
			if (overloadHandlers != null)
			{
				foreach (IHandlesSignalOverload handler in overloadHandlers)
				{
					handler.HandleOverload();
				}
			}
		}

		/// <summary>
		/// Resets an individual meter value's latched overload state so that
		/// new overload events can be raised for it.
		/// </summary>
		/// <param name="slotNumber">Slot number to reset.</param>
		public bool ResetLatchedOverload(int slotNumber)
		{
			// Returns whatever the registration reports for the reset; all positions use the fixed
			// device ID.
			return this.meteringRegistration
				.Values.ResetLatchedOverload(defaultDeviceID, slotNumber);
		}
	}
}
