/*
 * Shows the classification of the current device driver on the displays, as one of the per-device
 * components that DeviceController builds through the factory registry. Assigning a different
 * driver sends a list holding that driver's single classification. Assigning null sends an empty
 * list. Input from displays is ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace IODevice.GenericControl
{
    internal class DeviceClassificationAssignerFunction : AssignerFunction, PRIRORA.IODevice.GenericControl.IDeviceControlComponent
    {
        private DeviceDriverBase deviceDriver;

        /// <summary>
        /// The function id uses the name "DeviceClassification", the given regularity and regular,
        /// and index 0.
        /// </summary>
        public DeviceClassificationAssignerFunction(AssignerRegularity regularity, int regular)
            : base(new FunctionId("DeviceClassification", regularity, regular, 0), DisplayAs.DisplayAsIODeviceClassifications, new ClassificationsValueEventArgs())
        {
        }

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                // Re-assigning the same driver sends nothing, so displays are not refreshed
                // needlessly.
                if (deviceDriver == value)
                {
                    return;
                }

                deviceDriver = value;
                // For example, a driver whose Classification is C sends the list { C }, while null
                // sends an empty ClassificationsValueEventArgs.
                SendToDisplays(deviceDriver == null ? new ClassificationsValueEventArgs() : new ClassificationsValueEventArgs(new[] { deviceDriver.Classification }));
            }
        }

        /// <summary>
        /// The value is output only, so whatever a display sends back is dropped.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }

        /// <summary>
        /// Registered with DeviceControlComponentFactoryRegistry, which calls Build once for each
        /// DeviceController that is created.
        /// </summary>
        public class Factory : PRIRORA.IODevice.GenericControl.IBuildsDeviceControlComponent
        {
            PRIRORA.IODevice.GenericControl.IDeviceControlComponent PRIRORA.IODevice.GenericControl.IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int regular)
            {
                return new DeviceClassificationAssignerFunction(regularity, regular);
            }
        }
    }
}
