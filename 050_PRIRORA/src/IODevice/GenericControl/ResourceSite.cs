/*
 * A device control component that displays the current driver's classification as a list selection
 * and ignores display input. Its nested factory lets the registry build one per regularity and
 * index, after which DirectoryLoader assigns the driver.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace IODevice.GenericControl
{
    internal class ResourceSite : AssignerFunction, IDeviceControlComponent
    {
        private DeviceDriverBase deviceDriver;

        public ResourceSite(AssignerRegularity regularity, int index) :
            base(new FunctionId("DeviceClassification", regularity, index, 0), DisplayAs.ListSelection,
                new ClassificationsValueEventArgs(), InputValidity.Off, OutputValidity.Off,
                DisplayUnits.None, LedColourType.None, true)
        { }

        public DeviceDriverBase DeviceDriver
        {
            get { return deviceDriver; }
            set
            {
                // A new value is sent to displays only when the driver actually changes; a null
                // driver shows an empty classification, matching the initial state.
                if (deviceDriver == value) return;
                deviceDriver = value;
                SendToDisplays(deviceDriver == null
                    ? new ClassificationsValueEventArgs() : new ClassificationsValueEventArgs(deviceDriver.Classification));
            }
        }

        protected override void Input(ValueEventArgs e)
        { } // Nothing to do

        public class IconContext : IBuildsDeviceControlComponent
        {
            /// <summary>
            /// Build is implemented explicitly, so it can only be reached through the interface.
            /// </summary>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity regularity, int index)
            {
                return new ResourceSite(regularity, index);
            }
        }
    }
}
