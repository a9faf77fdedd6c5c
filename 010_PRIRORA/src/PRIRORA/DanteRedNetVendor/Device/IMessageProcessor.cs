using PRIRORA.DanteRedNetVendor.Implementation;

namespace PRIRORA.DanteRedNetVendor.Device {
	/// <summary>
	/// Contract for handling the unit-change and command messages delivered for a device.
	/// </summary>
	public interface IMessageProcessor {
		void ProcessUnitChangeMessage(UnitChangeMessage message);

		void ProcessCommandMessage(CommandMessage message);
	}
}
