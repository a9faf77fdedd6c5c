/*
 * Publishes the classification of the device driver assigned to a slot as an output-only assigner
 * function, identified by the regularity and number it is built with. Assigning a driver pushes a
 * new value to displays, and incoming values are discarded. The nested factory lets each slot
 * build its own instance.
 */
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace IODevice.GenericControl
{
	internal class DeviceClassificationAssignerFunction : AssignerFunction, IDeviceControlComponent
	{
		private DeviceDriverBase deviceDriver;

		public DeviceClassificationAssignerFunction(AssignerRegularity regularity, int number)
			: base(
				new FunctionId("DeviceClassification", regularity, number, 0),
				DisplayAs.ClassificationListBox,
				new ClassificationsValueEventArgs(),
				InputValidity.EventsAreIgnored,
				OutputValidity.EventsAreAllowed,
				DisplayUnits.Count,
				LedColourType.StateLed,
				true)
		{
		}

		public DeviceDriverBase DeviceDriver
		{
			get { return this.deviceDriver; }
			set
			{
				// Reassigning the same driver returns early, so displays get a value only when the
				// driver changes.
				if (this.deviceDriver == value)
				{
					return;
				}
				this.deviceDriver = value;
				// A null driver clears the display with an empty list; otherwise the list holds
				// the new driver's single classification.
				SendToDisplays(this.deviceDriver == null ? new ClassificationsValueEventArgs() : new ClassificationsValueEventArgs(new[] { this.deviceDriver.Classification }));
			}
		}

		protected override void Input(ValueEventArgs e) { }

		public class Factory : IBuildsDeviceControlComponent
		{
			IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int number) { return new DeviceClassificationAssignerFunction(regularity, number); }
		}
	}
}
